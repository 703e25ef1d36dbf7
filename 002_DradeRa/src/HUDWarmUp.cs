/*
 * Resize scales every listed panel and rebuilds each one's layout immediately, so the new size
 * applies in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDWarmUp : HUDControllerParent
{
    public override void Resize(Vector3 value)
    {
        foreach (RectTransform panel in _panelsList)
        {
            panel.localScale = value;
            LayoutRebuilder.ForceRebuildLayoutImmediate(panel);

        }
    }
}
