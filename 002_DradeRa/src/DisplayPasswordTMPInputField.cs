using TMPro;
using UnityEngine;

// shows or hides the text of a password field
[RequireComponent(typeof(TMP_InputField))]
public class DisplayPasswordTMPInputField : MonoBehaviour
{
    // references
    private TMP_InputField _inputField;

    // internal init
    private void Awake()
    {
        _inputField = GetComponent<TMP_InputField>();
    }

    // set View Mode of the password field
    public void OnShowPassword()
    {
        _inputField.contentType = TMP_InputField.ContentType.Standard;
        // Without forcing the update, the shown text keeps the old masked or visible form until
        // the next edit.
        _inputField.ForceLabelUpdate();
    }

    // set Password Mode of the password field
    public void OnHidePassword()
    {
        _inputField.contentType = TMP_InputField.ContentType.Password;
        _inputField.ForceLabelUpdate();
    }

    // reflect the visual change in the input field
    public void TogglePasswordShown()
    {
        _inputField.contentType = (_inputField.contentType == TMP_InputField.ContentType.Password)
            ? TMP_InputField.ContentType.Standard
            : TMP_InputField.ContentType.Password;
        _inputField.ForceLabelUpdate();
    }
}
