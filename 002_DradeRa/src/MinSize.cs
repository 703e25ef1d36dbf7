/*
 * A layout self-controller that grows its RectTransform to at least the configured width and
 * height when the layout system calls it. It also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteAlways]
[RequireComponent(typeof(RectTransform))]
public class MinSize : UIBehaviour, ILayoutSelfController
{
    [SerializeField] private float _minWidth = -1;
    [SerializeField] private float _minHeight = -1;

    private RectTransform _rt;

    protected override void Awake()
    {
        base.Awake();
        _rt = GetComponent<RectTransform>();
    }

    public void SetLayoutHorizontal()
    {
        // A negative minimum turns the axis off. Max keeps a larger size: width 80 with minimum
        // 120 becomes 120, and width 150 stays 150.
        if (_minWidth >= 0)
        {
            _rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(_rt.rect.width, _minWidth));
        }
    }

    public void SetLayoutVertical()
    {
        if (_minHeight >= 0)
        {
            _rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(_rt.rect.height, _minHeight));
        }
    }
}
