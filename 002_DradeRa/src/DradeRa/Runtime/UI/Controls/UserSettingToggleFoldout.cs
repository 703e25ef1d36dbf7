using System;
using UnityEngine;
using UnityEngine.UI;
using DradeRa.Runtime;
using TMPro;

namespace DradeRa.Runtime.UI.Controls
{
    /// <summary>
    /// A combined foldout header used for <c>[ToggleGroup]</c> fields.
    /// Contains a <see cref="SliderToggle"/> that controls the group's bool state
    /// and an arrow button + title label that collapse/expand the child controls.
    /// </summary>
    public class UserSettingToggleFoldout : MonoBehaviour, IUserSettingToggleSection
    {
        [SerializeField] private SliderToggle headerToggle;
        [SerializeField] private Button       collapseButton;
        [SerializeField] private RectTransform arrowImage;
        [SerializeField] private TMP_Text     titleLabel;
        [SerializeField] private Transform    contentContainer;

        private ValueOverride _ov;
        private Action        _onChanged;

        public Transform GetContentParent() => contentContainer;

        /// <summary>Sets the section title and starts collapsed.</summary>
        public void Init(string title, string[] args)
        {
            if (titleLabel != null)
                titleLabel.text = title;

            // Starts collapsed, in the same way as UserSettingFoldout.
            Apply(false);

            if (collapseButton != null)
                collapseButton.onClick.AddListener(() => Apply(!contentContainer.gameObject.activeSelf));
        }

        /// <summary>
        /// Wires the header SliderToggle to <paramref name="ov"/> and triggers
        /// <paramref name="onChanged"/> when the user toggles it.
        /// </summary>
        public void BindToggle(ValueOverride ov, Action onChanged)
        {
            _ov        = ov;
            _onChanged = onChanged;

            // A group with no stored value counts as on, and so does an empty constant. A constant
            // that fails to parse counts as off, because TryParse writes false.
            bool current = true;
            if (!string.IsNullOrEmpty(ov.constantValue))
                bool.TryParse(ov.constantValue, out current);

            if (headerToggle != null)
            {
                // Setting the toggle without notify shows the stored state without raising
                // _onChanged.
                headerToggle.SetIsOnWithoutNotify(current);
                // This writes only the override; no runtime field is touched here. Listeners are
                // added and never removed, so calling BindToggle twice would write twice.
                headerToggle.OnToggleStateChanged.AddListener(val =>
                {
                    _ov.constantValue = val.ToString();
                    _ov.mode          = ValueOverride.Mode.Constant;
                    _ov.isEnabled     = true;
                    _onChanged?.Invoke();
                });
            }
        }

        private void Apply(bool expanded)
        {
            if (contentContainer != null)
                contentContainer.gameObject.SetActive(expanded);

            if (arrowImage != null)
                arrowImage.localRotation = Quaternion.Euler(0f, 0f, expanded ? -90f : 0f);

            // Force immediate self-rebuild.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);

            // Walk UP the ancestor chain rebuilding any layout group or ContentSizeFitter.
            Transform ancestor = transform.parent;
            while (ancestor != null)
            {
                if (ancestor.GetComponent<UnityEngine.UI.LayoutGroup>() != null ||
                    ancestor.GetComponent<UnityEngine.UI.ContentSizeFitter>() != null)
                {
                    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(ancestor as RectTransform);
                }
                ancestor = ancestor.parent;
            }
        }
    }
}
