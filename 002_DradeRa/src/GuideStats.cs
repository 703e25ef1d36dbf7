using System;

/// <summary>
/// Precomputed counters so the guide card / listing can show duration or module/lesson counts
/// without loading chapters or contentElements.
/// </summary>
[Serializable]
public class GuideStats
{
    /// <summary>
    /// Stored counters, not computed from loaded chapters, so they can differ from Chapters.
    /// </summary>
    public int chapterCount;
    public int elementCount;
    public int totalDuration;
}
