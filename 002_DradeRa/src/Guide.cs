using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Guide data (listing, catalog, learning, access, stats, outline) with lazily loaded chapters.
/// </summary>
[Serializable]
public class Guide
{
    /// <summary>
    /// The document id, not a field inside the document.
    /// </summary>
    public string id;
    public GuideListing listing;
    public GuideCatalog catalog;
    public GuideLearning learning;
    public GuideAccess access;
    public string creatorId;
    public string status;
    public GuideStats stats;

    /// <summary>
    /// Lightweight chapter/element map for the outline.
    /// </summary>
    public List<GuideOutlineChapter> outline = new();

    // Not serialized (not part of the data contract). Backend used for lazy chapter reads.
    [NonSerialized] private IGuideBackend _backend;
    /// <summary>
    /// Not marked NonSerialized, so serializers that honour that attribute can still write loaded
    /// chapters.
    /// </summary>
    private List<Chapter> _chapters = new();

    public IReadOnlyList<Chapter> Chapters => _chapters;

    /// <summary>
    /// True once the chapter subtree has been loaded onto this instance, so
    /// LoadChapters() is a no-op unless a refresh is forced.
    /// </summary>
    public bool ChaptersLoaded { get; private set; }

    /// <summary>
    /// Wires the backend instance used for lazy chapter reads.
    /// </summary>
    public void BindBackend(IGuideBackend backend)
    {
        _backend = backend;
    }

    /// <summary>
    /// Populates the chapter subtree directly and marks the chapters as loaded.
    /// </summary>
    public void SetChapters(List<Chapter> chapters)
    {
        // A null list becomes empty and still counts as loaded, so a failed read is not retried
        // without forceRefresh.
        _chapters = chapters ?? new List<Chapter>();
        ChaptersLoaded = true;
    }

    /// <summary>
    /// Lazily loads the guide's chapter + element subtree. No-op once loaded, unless
    /// forceRefresh is set. Safe to call repeatedly.
    /// </summary>
    public async Task<IReadOnlyList<Chapter>> LoadChapters(bool forceRefresh = false)
    {
        if (ChaptersLoaded && !forceRefresh)
        {
            return _chapters;
        }

        // Guides built without BindBackend stay unloaded and return the current, usually empty,
        // list each call.
        if (_backend == null)
        {
            UnityEngine.Debug.LogWarning($"[Guide] LoadChapters('{id}') with no backend bound; returning empty. Obtain the guide via GuideDB so its backend gets wired.");
            return _chapters;
        }

        // Concurrent calls before the first completes each start their own read; the last to
        // finish wins.
        SetChapters(await _backend.LoadChapters(id));
        return _chapters;
    }

    /// <summary>
    /// True if the guide is free, included in premium when the player has one, or individually purchased.
    /// </summary>
    public bool IsAccessible(bool hasPremium, bool isPurchased = false)
    {
        if (access == null)
        {
            return false;
        }

        // Premium only counts for guides marked includedInPremium; a missing access block denies
        // everything, even purchases.
        return access.isFree || (access.includedInPremium && hasPremium) || isPurchased;
    }
}
