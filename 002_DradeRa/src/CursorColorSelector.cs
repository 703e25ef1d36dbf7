/*
 * Builds the colour picker on Start. It makes one button for the default colour, then one per list
 * entry in list order, all under this transform and sharing the preview image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorColorSelector : MonoBehaviour
{
    [SerializeField] private CursorColorSO _cursorColorSO;
    [SerializeField] private GameObject _button;
    [SerializeField] private Image _mouseImage;
    private void Start()
    {
        CursorColorButton defaultColor = Instantiate(_button, transform).GetComponent<CursorColorButton>();
        defaultColor.SetProperties(_cursorColorSO.defaultCursorColor, _mouseImage);
        foreach (var _cursorColor in _cursorColorSO._cursorList)
        {
            Instantiate(_button, transform).GetComponent<CursorColorButton>().SetProperties(_cursorColor, _mouseImage);
        }

        // Shows the colour that CursorController currently holds, which need not be the default.
        _mouseImage.color = CursorController.instance.GetCursorColor().color;
    }
}
