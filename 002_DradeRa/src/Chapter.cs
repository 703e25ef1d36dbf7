using System;

/// <summary>
/// Represents a chapter (module) within a guide.
/// </summary>
[Serializable]
public class Chapter
{
    public string id;
    public string title;
    public string objective;
    public int order;
    public bool isFreePreview;
    /// <summary>
    /// Filled by the backend after the chapter document is mapped, sorted by order.
    /// </summary>
    public System.Collections.Generic.List<ContentElement> contentElements = new();
}
