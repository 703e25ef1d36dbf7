/*
 * A canvas element that can be tinted with a Color, shown, hidden and destroyed.
 */
using UnityEngine;

public interface IMOBACanvasElement
{
    void SetColor(Color color);
    void ShowElement();
    void HideElement();
    void DestroyElement();
}
