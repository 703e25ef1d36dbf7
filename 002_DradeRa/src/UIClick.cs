/*
 * Forwards every pointer click on this UI element to a serialized UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIClick : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent clickEvent;

    public void OnPointerClick(PointerEventData eventData)
    {
        clickEvent.Invoke();
    }
}
