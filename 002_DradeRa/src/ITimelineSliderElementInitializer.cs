/// <summary>
/// Sets up a timeline slider element as the initial, current or a future entry; each call also
/// receives the index of the current element.
/// </summary>
public interface ITimelineSliderElementInitializer
{
    void SetInitialElement(TimelineSliderElement element, int currentElement);
    void SetCurrentElement(TimelineSliderElement element, int currentElement);
    void SetFutureElement(TimelineSliderElement element, int currentElement);
}
