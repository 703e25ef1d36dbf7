/*
 * Plays a guide video through a YouTube-backed player inside a UI rect. SetUrl reduces a link to
 * its video id and stops any current playback. PrepareVideo loads asynchronously, and a Play call
 * made before loading finishes is remembered and run once it is ready. Background music is muted
 * while playing and unmuted on stop or destroy unless the user's settings keep it muted.
 * ToggleFullscreen swaps the rect between its saved layout and a stretched layout, hiding the
 * header and footer.
 */
using Unity.VideoHelper;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using YoutubePlayer;

public class VideoguideYoutubePlayer : MonoBehaviour
{
    public VideoController videoController;
    public InvidiousPlayer youtubePlayer;
    public VideoPresenter videoPresenter;
    public RawImage thumbnail;
    public RawImage playImage;
    public Image fullScreenThumbnail;
    public Rect fullRect;
    Rect _normalRect;
    bool _isFullScreen;
    string _url;
    VideoPlayer videoPlayer;
    bool videoLoaded;
    Vector2 offsetMax;
    Vector2 offsetMin;
    bool tryingToPlay;

    void Awake()
    {
        videoPlayer = GetComponent<VideoPlayer>();
    }

    void OnDestroy()
    {
        if (!AudioManager.instance.GetMusicMuteConfig())
        {
            AudioManager.instance.SetMusicSourceMuted(false);
        }
    }
    void Start()
    {
        // The starting offsets are saved so ToggleFullscreen can restore them when leaving
        // fullscreen.
        var rect = (RectTransform)transform;
        _normalRect.position = rect.localPosition;
        _normalRect.size = rect.sizeDelta;

        offsetMax = rect.offsetMax;
        offsetMin = rect.offsetMin;
    }

    /// <summary>
    /// The flags are reset before awaiting, so only a Play call made during this load is retried
    /// afterwards.
    /// </summary>
    public async void PrepareVideo()
    {
        tryingToPlay = false;
        videoLoaded = false;
        Debug.Log(">>>Loading video...");
        await youtubePlayer.PrepareVideoAsync();
        Debug.Log(">>>Video ready");
        videoLoaded = true;
        if (tryingToPlay)
        {
            Play();
        }
        
    }

    /// <summary>
    /// Reduces a link to the video id. "...watch?v=abc&amp;t=5" gives "abc" and "youtu.be/abc"
    /// gives "abc"; any other string is used unchanged as the id.
    /// </summary>
    public void SetUrl(string url)
    {
        Stop();
        _url = url;
        if (_url.Contains("watch?v="))
        {
            _url = _url.Split("watch?v=")[1];
            if (_url.Contains("&"))
            {
                _url = _url.Split("&")[0];
            }
        }
        else if(_url.Contains("youtu.be"))
        {
            _url = _url.Split("youtu.be/")[1];
        }
        youtubePlayer.videoId = _url;
    }
    #region UI Action callbacks

    public void Play()
    {
        videoPresenter.LoadingIndicator.SetGameObjectActive(!videoLoaded); // Show the loading indicator while the video is not ready
        videoPresenter.Screen.SetGameObjectActive(false);
        playImage.gameObject.SetActive(false);

        // Remembers the request when loading is still in progress so PrepareVideo can start
        // playback later.
        tryingToPlay = !videoLoaded;

        if (!videoLoaded || string.IsNullOrEmpty(_url)) // If URL does not exist or video is not ready, do not play
        {
            return;
        }

        thumbnail.gameObject.SetActive(false);
        videoPlayer.Play();
        AudioManager.instance.SetMusicSourceMuted(true);
    }

    public void Stop()
    {
        videoController.Stop();
        videoPlayer.Stop();
        thumbnail.gameObject.SetActive(true);
        playImage.gameObject.SetActive(true);
        // Stopping also leaves fullscreen so the normal layout and the header and footer come
        // back.
        if (_isFullScreen)
        {
            ToggleFullscreen();
        }

        if (!AudioManager.instance.GetMusicMuteConfig())
        {
            AudioManager.instance.SetMusicSourceMuted(false);
        }
    }

    /// <summary>
    /// Entering fullscreen moves the rect to the VideoGuidesBodyManager parent's position and
    /// zeroes its offsets so it fills its anchors. Leaving restores the saved position and offsets.
    /// The button and thumbnail sprites swap in both directions.
    /// </summary>
    public void ToggleFullscreen()
    {
        var rect = (RectTransform)transform;
        if (_isFullScreen)
        {
            transform.localPosition = _normalRect.position;

            rect.offsetMax = offsetMax;
            rect.offsetMin = offsetMin;

            videoPresenter.NormalFullscreen.sprite = videoPresenter.Fullscreen;
            fullScreenThumbnail.sprite = videoPresenter.Fullscreen;

            MainManager.instance.header.SetActive(true);
            MainManager.instance.footer.gameObject.SetActive(true);

        }
        else
        {

            transform.position = GetComponentInParent<VideoGuidesBodyManager>().GetComponent<RectTransform>().position;

            rect.offsetMax = Vector2.zero;
            rect.offsetMin = Vector2.zero;

            videoPresenter.NormalFullscreen.sprite = videoPresenter.Normal;
            fullScreenThumbnail.sprite = videoPresenter.Normal;

            MainManager.instance.header.SetActive(false);
            MainManager.instance.footer.gameObject.SetActive(false);

        }
        _isFullScreen = !_isFullScreen;
    }

    #endregion

}
