/*
 * Drives one colour swatch button. SetProperties tints the button with its CursorColor and wires
 * the click. The click sets the global cursor colour and tints the shared preview image. The
 * GameObject needs Image and Button components.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorColorButton : MonoBehaviour
{
    private CursorColor _cursorColor;
    private Image _buttonImage;
    private Image _mouseImage;
    private Button _button;
    
    public void SetProperties(CursorColor cursorColor, Image mouseImage)
    {
        _cursorColor = cursorColor;
        _mouseImage = mouseImage;
        _buttonImage = GetComponent<Image>();
        _buttonImage.color = _cursorColor.color;

        _button = GetComponent<Button>();
        // Each call adds one more listener, so two calls would apply the colour twice per click.
        _button.onClick.AddListener(SetCursorColor);
    }

    private void SetCursorColor()
    {
        CursorController.instance.SetCursorColor(_cursorColor);
        _mouseImage.color = _cursorColor.color;
    }
}
