/*
 * Forces an immediate layout rebuild of every listed RectTransform whenever this element's own
 * size changes; a null array does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RebuildLayoutOnDimensionChange : MonoBehaviour
{
    [SerializeField] RectTransform[] _rects;

    void OnRectTransformDimensionsChange()
    {
        if (_rects != null)
        {
            foreach (var rect in _rects)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }
    }
}
