/*
 * Changes a Selectable's interactable flag only when it differs, then disables and re-enables an
 * active component so the new state is applied immediately.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SelectableExtensions
{
    public static void SetInteractableInstant(this Selectable selectable, bool interactable)
    {
        if (selectable.interactable == interactable) return;

        selectable.interactable = interactable;

        if (selectable.isActiveAndEnabled)
        {
            selectable.enabled = false;
            selectable.enabled = true;
        }
    }
}
