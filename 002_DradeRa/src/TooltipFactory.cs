/*
 * Attaches a TooltipTrigger and an EventTrigger at runtime to a Selectable's GameObject. Pointer
 * enter shows the shared tooltip with the given keys and configuration, and pointer exit hides it.
 * The trigger is returned so callers can adjust it later.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class TooltipFactory
{
    public static TooltipTrigger CreateTooltip(
        Selectable targetElement,
        TooltipConfiguration tooltipConfiguration,
        string titleKey = "",
        string descriptionKey = "")
    {
        // Each call adds new components, so calling it twice on the same object gives two triggers
        // and two EventTriggers.
        TooltipTrigger tooltip = targetElement.gameObject.AddComponent<TooltipTrigger>();
        tooltip.SetTooltipTitle(titleKey);
        tooltip.SetTooltipDescription(descriptionKey);
        tooltip.SetTooltipConfiguration(tooltipConfiguration);

        EventTrigger selectableTrigger = targetElement.gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry onHover = new();
        onHover.eventID = EventTriggerType.PointerEnter;
        // The lambda captures the trigger and ignores the event data.
        onHover.callback.AddListener((data) => { tooltip.ShowDescription(); });
        selectableTrigger.triggers.Add(onHover);

        EventTrigger.Entry onExit = new();
        onExit.eventID = EventTriggerType.PointerExit;
        onExit.callback.AddListener((data) => { tooltip.HideDescription(); });
        selectableTrigger.triggers.Add(onExit);


        return tooltip;
    }

}
