/*
 * Turns a normalized time on the timeline into text for display.
 */
namespace Unity.VideoHelper
{
    public interface ITimelineProvider
    {
        string GetFormattedPosition(float normalizedTime);
    }
}
