/*
 * Keeps the parent RectTransform sized to this element, optionally enlarged by an offset, and
 * forces layout rebuilds after each resize; because of ExecuteAlways this also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform)), ExecuteAlways]
public class AutoSizeParentUI : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private bool useCustomOffset;
    [SerializeField] private Vector2 offset;
    
    private void OnRectTransformDimensionsChange()
    {
        RectTransform selfRect = GetComponent<RectTransform>();
        RectTransform parentRect = (RectTransform)selfRect.parent;
        // For example, a 200x50 element with offset (20, 10) makes the parent 220x60.
        parentRect.sizeDelta = useCustomOffset ? selfRect.sizeDelta + offset : selfRect.sizeDelta;

        // If using offset, we need to force the rebuilding of the layout.
        if (useCustomOffset)
        {
            if (parentRect.parent is RectTransform rect)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }
        
        if (rectTransform == null)
        {
            return;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    /// <summary>
    /// Sets the RectTransform rebuilt at the end of each resize; while it is null, that last
    /// rebuild is skipped.
    /// </summary>
    public void SetParent(RectTransform rectTransform)
    {
        this.rectTransform = rectTransform;
    }
}
