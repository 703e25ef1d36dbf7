using System;
using System.Collections.Generic;

/// <summary>
/// Lightweight chapter/element map embedded on the guide document and returned
/// alongside guide reads.
/// </summary>
[Serializable]
public class GuideOutlineChapter
{
    /// <summary>
    /// Outline entries that are not maps are skipped when read.
    /// </summary>
    public string chapterId;
    public string title;
    public int order;
    public bool isFreePreview;
    public List<GuideOutlineElement> elements;
}

[Serializable]
public class GuideOutlineElement
{
    public string id;
    public string type;
    public string title;
    public int order;
    public bool isFreePreview;
    /// <summary>
    /// Missing durations map to 0.
    /// </summary>
    public int duration;
}
