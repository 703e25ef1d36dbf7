/*
 * Video subclass of ContentElement; FirestoreGuideBackend deserializes an element's data map into
 * these fields by name, and the constructor fixes type to Video.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents a video element.
/// </summary>
[Serializable]
public class VideoContentElement : ContentElement
{
    public string videoRef;
    public string videoStatus;
    public int duration;
    public string thumbnail;
    public string transcript;
    public List<string> captions = new();
    public List<string> attachments = new();

    public VideoContentElement() : base(ContentElementType.Video)
    {
    }
}
