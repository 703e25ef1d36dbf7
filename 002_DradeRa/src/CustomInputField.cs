using UnityEngine;
using UnityEngine.UI;

// shows or hides the text of a password field
public class CustomInputField : MonoBehaviour
{
    /// <summary>
    /// The Header attribute only affects serialized fields; this private field is not serialized
    /// and is filled in Start.
    /// </summary>
    [Header("RESOURCES")]           
    private InputField _inputText;  // component - internal UI Input Field

    // init
    private void Start()
    {
        _inputText = gameObject.GetComponent<InputField>();
    }

    // set View Mode of the password field
    public void ShowPassBtnClick()
    {
        _inputText.contentType = InputField.ContentType.Standard;
        // Deactivating and activating again makes the field redraw its text with the new content
        // type.
        _inputText.DeactivateInputField();
        _inputText.ActivateInputField();
    }

    // set Password Mode of the password field
    public void HidePassBtnClick()
    {
        _inputText.contentType = InputField.ContentType.Password;
        _inputText.DeactivateInputField();
        _inputText.ActivateInputField();
    }
}
