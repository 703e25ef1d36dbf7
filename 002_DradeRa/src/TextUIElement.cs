/*
 * Floating text label pinned to a world position. MoveElement projects that position through the
 * main camera and moves the parent transform onto the resulting screen point.
 */
using TMPro;
using UnityEngine;

public class TextUIElement : BaseUICanvasElement
{
    [SerializeField] private TMP_Text _text;
    private Vector3 _position;

    /// <summary>
    /// Fallback colour (orange) used when SetColor receives the default colour.
    /// </summary>
    Color standardColor = new Color(1, 0.7f, 0.2f);

    public void Initialize(string txt, Vector3 position)
    {
        _text.text = txt;
        _position = position;
        SetColor();
    }

    protected override void MoveElement()
    {
        // Moves the parent rather than this object, so the whole element follows the world point.
        // SetPosition changes the target for later moves.
        transform.parent.position = CameraController.MainCamera.WorldToScreenPoint(_position);
    }

    public void SetPosition(Vector3 position)
    {
        _position = position;
    }

    private void ToDestroy()
    {
        // Destroys the parent object, which removes this element along with it.
        Destroy(transform.parent.gameObject);
    }

    public override void SetColor(Color color = default)
    {
        // Passing no colour, or the default colour, selects the fallback orange.
        _text.color = color == default ? standardColor : color;
    }

    protected override string AnchorStringName => "";
}
