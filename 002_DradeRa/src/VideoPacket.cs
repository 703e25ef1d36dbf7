/*
 * Holds the details of one video guide, including an optional expiry time, and declares the
 * asynchronous lookup by guide id that scene components implement.
 */
using System;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class VideoPacket
{
    public string url;
    public string guideId;
    public string title;
    public float durationSeconds;

    public string posterUrl;
    public string expiresAt;

    public bool IsExpired()
    {
        // A missing or unparseable expiry counts as never expiring.
        if (string.IsNullOrEmpty(expiresAt)) return false;
        if (DateTime.TryParse(expiresAt, null, DateTimeStyles.RoundtripKind, out DateTime expiry))
            return DateTime.UtcNow >= expiry;
        return false;
    }
}

public abstract class VideoGuideSource : MonoBehaviour
{
    public abstract System.Threading.Tasks.Task<VideoPacket> GetPacket(string guideId);
}
