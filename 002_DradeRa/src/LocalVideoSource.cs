/*
 * Maps guide ids to videos in StreamingAssets, using a list edited in the Inspector, and returns
 * completed tasks.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Resolves video guide ids to local file:// URLs in StreamingAssets.
/// Map each guideId to a filename in StreamingAssets via the Inspector list.
/// </summary>
public class LocalVideoSource : VideoGuideSource
{
    /// <summary>
    /// A single Inspector row. Its title and duration are copied as they stand into the packet.
    /// </summary>
    [System.Serializable]
    private struct GuideMapping
    {
        public string guideId;
        public string fileName;
        public string title;
        public float durationSeconds;
    }

    [SerializeField]
    private List<GuideMapping> _mappings = new List<GuideMapping>();

    public override Task<VideoPacket> GetPacket(string guideId)
    {
        // This is a linear search, and the first row with a matching id wins over any duplicates.
        foreach (GuideMapping mapping in _mappings)
        {
            if (mapping.guideId != guideId)
            {
                continue;
            }

            string fullPath = Path.Combine(Application.streamingAssetsPath, mapping.fileName);
            string url = $"file://{fullPath}";
            return Task.FromResult(new VideoPacket
            {
                url = url,
                guideId = guideId,
                title = mapping.title,
                durationSeconds = mapping.durationSeconds
            });
        }

        Debug.LogWarning($">>> LocalVideoSource: No mapping found for guideId \'{guideId}\'.");
        // An unknown id yields a completed task holding null.
        return Task.FromResult<VideoPacket>(null);
    }
}
