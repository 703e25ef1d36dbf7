// Stand-in for TextMeshPro's TMPro.TMP_InputField: keeps its text, content type and limit, shows
// the text in its text component, and raises onValueChanged on a change; the host types by setting text.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; ForceLabelUpdate(); } }
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        bool isFocused;

        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            ForceLabelUpdate();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        // Shows the text in the text component, masked with asterisks for a password or pin.
        public void ForceLabelUpdate()
        {
            if (m_TextComponent == null) return;
            bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
            m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
        }

        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }

        public void DeactivateInputField(bool clearSelection = false) => isFocused = false;
    }
}
