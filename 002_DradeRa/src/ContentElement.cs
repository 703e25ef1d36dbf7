using System;

/// <summary>
/// Base class for elements within a chapter.
/// </summary>
[Serializable]
public abstract class ContentElement
{
    public string id;
    public ContentElementType type;
    public string title;
    public int order;
    public bool isFreePreview;
    public bool isOptional;
    public string guideId;
    public string chapterId;

    protected ContentElement(ContentElementType type)
    {
        // Each subclass fixes its own type, which the backend uses to pick the subclass on read.
        this.type = type;
    }
}
