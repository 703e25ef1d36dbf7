using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Scroll rect for the level selector: forwards mouse wheel input instead of scrolling with it, and
// reports when a drag starts and ends.
public class LevelSelectorScroller : ScrollRect
{
    public event Action<float> OnWheel;
    public event Action OnDragEnded;

    public bool IsDragging { get; private set; }

    /// <summary>
    /// The base scroll is not called, so the wheel never moves the content; listeners receive only
    /// the vertical delta.
    /// </summary>
    public override void OnScroll(PointerEventData eventData)
    {
        OnWheel?.Invoke(eventData.scrollDelta.y);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // The flag is set before the base call so handlers run during the drag start already see
        // it.
        IsDragging = true;
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        // The flag clears before OnDragEnded, so listeners see the drag as over.
        IsDragging = false;
        OnDragEnded?.Invoke();
    }
}
