/*
 * Enums naming a stream's audio format and video format, and whether an adaptive stream holds
 * audio, video or both.
 */
namespace YoutubeLight
{
    public enum AudioType
    {
        Aac,
        Mp3,
        Opus,
        Vorbis,
        Unknown
    }

    public enum VideoType
    {
        Mobile,
        Flash,
        Mp4,
        WebM,
        Unknown
    }

    public enum AdaptiveType
    {
        None,
        Audio,
        Video,
        Audio_Video
    }
}
