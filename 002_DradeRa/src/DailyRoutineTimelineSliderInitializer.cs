/// <summary>
/// Implements every element initializer callback with an empty body, so TimelineSlider leaves each
/// element exactly as its prefab builds it.
/// </summary>
public class DailyRoutineTimelineSliderInitializer : ITimelineSliderElementInitializer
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
