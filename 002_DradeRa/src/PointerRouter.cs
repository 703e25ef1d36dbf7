/*
 * Re-raises UI pointer-enter events as the C# OnEnter event, skipping the call when nothing is
 * subscribed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerRouter : MonoBehaviour, IPointerEnterHandler
{
    public event Action OnEnter;
    public void OnPointerEnter(PointerEventData eventData)
    {
        OnEnter?.Invoke();
    }
}
