/*
 * Storefront text and media references of a guide, filled by FirestoreGuideBackend.MapListing.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GuideListing
{
    public string title;
    public string subtitle;
    public string shortDescription;
    public List<string> sellingPoints;
    public string coverImage;
    public string presentationVideoRef;
}
