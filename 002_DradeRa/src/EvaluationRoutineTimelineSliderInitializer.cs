/*
 * Empty initializer callbacks for timeline elements; its type also matters, since TimelineSlider
 * treats this initializer as premium and picks premium prefabs.
 */
using UnityEngine;

public class EvaluationRoutineTimelineSliderInitializer : MonoBehaviour, ITimelineSliderElementInitializer
{
    public void SetInitialElement(TimelineSliderElement element, int currentElement)
    {
    }

    public void SetCurrentElement(TimelineSliderElement element, int currentElement)
    {
    }

    public void SetFutureElement(TimelineSliderElement element, int currentElement)
    {
    }
}
