/*
 * Labels weekly timeline elements: completed steps show their number, the current step a localized
 * day label, and future steps stay unchanged.
 */
using UnityEngine;

public class WeeklyRoutineTimelineSliderInitializer : MonoBehaviour, ITimelineSliderElementInitializer
{
    public void SetInitialElement(TimelineSliderElement element, int currentElement)
    {
        // Example: the second completed step shows "2".
        element.SetText(currentElement.ToString());
    }        

    public void SetCurrentElement(TimelineSliderElement element, int currentElement)
    {
        // The current step shows the localized day word followed by its number.
        element.SetText($"{LocalizationManager.instance.GetLocalizedValue("COMMON.DAY")} {currentElement}");
    }

    public void SetFutureElement(TimelineSliderElement element, int currentElement)
    {
    }
}
