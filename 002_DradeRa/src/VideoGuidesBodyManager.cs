/*
 * Builds the video guides screen from tip records loaded through PlayerDB, creating a toggle card
 * for each valid record. Filter toggles come from the distinct section keys found. Cards call
 * ShowTip through their OnChangeTip event to fill the info panel, point the YouTube player at the
 * tip's video and fetch its thumbnail. Filters show only the cards of one section key, or all
 * cards for the empty key. ClearTips stops downloads and destroys every generated card and filter
 * before each load, and texts are re-read from the current tip when LocalizationManager reports a
 * language change.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class VideoGuidesBodyManager : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners get it from any instance; it is raised each time the object is enabled.
    /// </summary>
    public static event BodyStateChangedEventClass.BodyStateChanged OnVideoGuidesBodyOpened;

    private List<TitleTipItemToggle> _videoCards = new List<TitleTipItemToggle>();
    private List<GameObject> _generatedFilterObjects = new List<GameObject>();
    private Coroutine _thumbnailCoroutine;

    /// <summary>
    /// Starts at -1, so any section id other than -1 passed to OnSelectSection counts as different
    /// and reloads.
    /// </summary>
    private int _currentSectionId = -1;

    private string filter;
    /// <summary>
    /// Distinct section keys from the last load, in first-seen order; CreateFilterToggles makes one
    /// toggle per entry.
    /// </summary>
    private List<string> videoTypes = new List<string>();
    private List<VideoFilterToggle> videoFilterToggles = new List<VideoFilterToggle>();

    public SpriteListSO sectionIcons;
    public AudioClip toggleAudioClip;

    [Header("Tips")]
    public ScrollRect tipsScroll;
    public ToggleGroup tipsToggleGroup;
    public GameObject tipPrefab;

    [Header("Tip info")]
    public GameObject tipInfoContent;
    public VideoguideYoutubePlayer youtubePlayer;
    public TextMeshProUGUI tipTitleText;
    public TextMeshProUGUI tipDescriptionText;

    private string[] _sectionKeys;

    private TipData _currentTipData;

    [Header("Panels")]
    [SerializeField] private RectTransform videoPanel;
    [SerializeField] private RectTransform videoSearchPanel;
    [SerializeField] private RectTransform filterPanel;

    [Header("Filter")]
    public GameObject filterTogglePrefab;
    public GameObject filterSeparatorPrefab;

    private void OnEnable()
    {
        OnVideoGuidesBodyOpened?.Invoke();
    }

    private void Start()
    {
        _sectionKeys = System.Enum.GetNames(typeof(VideoguideSection));
        // LoadTips clears this flag only after cards and filters are built, so it spans the whole
        // awaited load.
        MainManager.instance.SetInTask(true);
        LoadTips();
    }

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so texts also refresh while the object is
        // disabled.
        LocalizationManager.instance.OnChangeLanguage += RefreshTexts;
    }

    void OnDestroy()
    {
        LocalizationManager.instance.OnChangeLanguage -= RefreshTexts;
    }

    /// <summary>
    /// Retrieve tips list from DB
    /// </summary>
    /// <returns>Done</returns>
    private async Task LoadTips()
    {
        // Clearing first lets this run again from OnSelectSection without leaving old cards or
        // filters behind.
        ClearTips();
        var tipsList = await PlayerDB.LoadVideoData();
        // The first valid tip becomes the current tip and reveals the info content before any card
        // is picked.
        bool isIntro = true;
        for (int i = 0; i < tipsList.Count; i++)
        {
            TipData tipData = tipsList[i];
            // Records that fail the check are skipped: disabled ones log a warning, and any other
            // failure logs an error.
            if (EasingUtil.CheckTipData(tipData))
            {
                var tip = Instantiate(tipPrefab, tipsToggleGroup.transform).GetComponent<TitleTipItemToggle>();
                tip.OnChangeTip += ShowTip;
                tip.Initialize(tipData, this.toggleAudioClip, this);
                _videoCards.Add(tip);

                if (!videoTypes.Contains(tipData.sectionKey))
                {
                    videoTypes.Add(tipData.sectionKey);
                }
                                    
                // Cards with an image URL are hidden by the coroutine until their thumbnail loads
                // or fails; cards without one stay visible.
                if (!string.IsNullOrEmpty(tipData.imageURL))
                {
                    StartCoroutine(LoadImageCoroutine(tipData.imageURL, tip.thumbnail, tip.gameObject));
                }

                if (isIntro)
                {
                    _currentTipData = tipData;
                    tipInfoContent.SetActive(true);
                    isIntro = false;
                }
            }
            else if (!tipData.enabled)
            {
                Debug.LogWarning($"Disabled tipData {tipData.id}.");
            }
            else
            {
                Debug.LogError($"Invalid tipData {tipData.id} value.");
            }
        }
        
        CreateFilterToggles();
        MainManager.instance.SetInTask(false);
    }

    public void FilterVideo(VideoFilterToggle videoFilterToggle)
    {
        FilterVideos(videoFilterToggle.GetVideoSkillType());
    }

    private void CreateFilterToggles()
    {
        // Toggles already under this object are listed first, so index 0 is the first one found in
        // the hierarchy; FilterVideos turns index 0 on for the empty key.
        VideoFilterToggle[] filters = GetComponentsInChildren<VideoFilterToggle>();

        foreach (var filter in filters)
        {
            videoFilterToggles.Add(filter);
        }

        foreach (string type in videoTypes)
        {
            VideoFilterToggle filter = Instantiate(filterTogglePrefab, filterPanel).GetComponent<VideoFilterToggle>();
            filter.GetComponentInChildren<AutoSizeParentUI>().SetParent(filterPanel);
            filter.SetVideoSkillType(type);
            // C# foreach gives each iteration its own copy of type, so each lambda filters by its
            // own key.
            filter.GetComponent<Toggle>().onValueChanged.AddListener(delegate { FilterVideos(type); });
            videoFilterToggles.Add(filter);
            _generatedFilterObjects.Add(filter.gameObject);

            // A separator follows every generated toggle, so n section keys give 2n objects for
            // ClearTips to destroy.
            _generatedFilterObjects.Add(Instantiate(filterSeparatorPrefab, filterPanel));
        }
    }

    private void FilterVideos(string videoType)
    {
        // The empty key means show all: every card becomes visible and only the first filter
        // toggle stays on.
        if(videoType == "")
        {
            foreach (var item in _videoCards)
            {
                item.gameObject.SetActive(true);
            }
            
            foreach (var filter in videoFilterToggles)
            {
                filter.SetStateToggle(false);
            }

            videoFilterToggles[0].SetStateToggle(true);

            return;
        }

        foreach (var item in _videoCards)
        {
            // Example: with key "A", cards of section A stay active, cards of section B are
            // hidden, and only toggles whose type is "A" are set on.
            item.gameObject.SetActive(item.GetTipData().sectionKey == videoType);
        }

        foreach (var filter in videoFilterToggles)
        {
            filter.SetStateToggle(filter.GetVideoSkillType() == videoType);
        }
    }

    /// <summary>
    /// Reset the body to its default state.
    /// </summary>
    private void ClearTips()
    {
        youtubePlayer.Stop();
        _currentTipData = null;
        tipsScroll.verticalNormalizedPosition = 1;

        // Stops every coroutine on this object, including card thumbnail downloads, before their
        // cards are destroyed.
        StopAllCoroutines();
        _thumbnailCoroutine = null;
        foreach (var card in _videoCards)
        {
            Destroy(card.gameObject);
        }
        _videoCards.Clear();
        videoTypes.Clear();
        foreach (var generated in _generatedFilterObjects)
        {
            Destroy(generated);
        }
        _generatedFilterObjects.Clear();
        videoFilterToggles.Clear();

        videoPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the tip info panel information
    /// </summary>
    /// <param name="tipData">What tip to show</param>
    private void ShowTip(TipData tipData)
    {
        videoPanel.gameObject.SetActive(true);
        videoSearchPanel.gameObject.SetActive(false);
        // Stops only the previous tip thumbnail download; card thumbnail downloads keep running.
        if (_thumbnailCoroutine != null)
        {
            StopCoroutine(_thumbnailCoroutine);
        }
        _currentTipData = tipData;
        RefreshTexts();
        youtubePlayer.SetUrl(tipData.videoURL);
        youtubePlayer.PrepareVideo();
        youtubePlayer.fullScreenThumbnail.gameObject.SetActive(false);
        // The thumbnail stays transparent until a download succeeds and sets alpha back to 1; on
        // failure it stays transparent.
        youtubePlayer.thumbnail.color = new Color(1, 1, 1, 0);
        if (string.IsNullOrEmpty(tipData.imageURL))
        {
            // Without an image, the thumbnail's first child is shown only when the tip has a video
            // URL.
            youtubePlayer.thumbnail.transform.GetChild(0).gameObject.SetActive(!string.IsNullOrEmpty(tipData.videoURL));
        }
        else
        {
            _thumbnailCoroutine = StartCoroutine(LoadImageCoroutine(tipData.imageURL, youtubePlayer.thumbnail));
        }
        youtubePlayer.gameObject.SetActive(true);
    }

    public void HideTip()
    {
        videoPanel.gameObject.SetActive(false);
        videoSearchPanel.gameObject.SetActive(true);
    }

    private IEnumerator LoadImageCoroutine(string url, RawImage thumbnail)
    {
        // Start a UnityWebRequest to download the image from the given URL.
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);

        // Send the request and wait for it to complete.
        yield return request.SendWebRequest();

        // Check for network and HTTP errors.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            thumbnail.texture = null;
            Debug.LogError(request.error);
        }
        else
        {
            // Set the texture of the RawImage to the downloaded texture.
            thumbnail.texture = DownloadHandlerTexture.GetContent(request);
            thumbnail.color = new Color(1, 1, 1, 1);
        }
    }

    private IEnumerator LoadImageCoroutine(string url, RawImage thumbnail, GameObject card)
    {
        // The card is hidden for the whole download and shown again after success or failure.
        card.SetActive(false);
        // Start a UnityWebRequest to download the image from the given URL.
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);

        // Send the request and wait for it to complete.
        yield return request.SendWebRequest();

        // Check for network and HTTP errors.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            thumbnail.texture = null;
            Debug.LogError(request.error);
        }
        else
        {
            // Set the texture of the RawImage to the downloaded texture.
            thumbnail.texture = DownloadHandlerTexture.GetContent(request);
            thumbnail.color = new Color(1, 1, 1, 1);
        }
        card.SetActive(true);
    }

    /// <summary>
    /// Trigger when section button is selected
    /// </summary>
    /// <param name="sectionId">id of the sleected section</param>
    public void OnSelectSection(int sectionId)
    {
        // Only a different section id plays the click sound and reloads; a matching id does
        // nothing.
        if (_currentSectionId != sectionId)
        {
            AudioManager.instance.PlayEffectUp(toggleAudioClip);
            LoadTips();
        }
    }

    public void OnToggleFullScreen()
    {
        tipInfoContent.gameObject.SetActive(!tipInfoContent.gameObject.activeSelf);
    }

    private void RefreshTexts()
    {
        //load and store texts
        if (_currentTipData == null)
        {
            // With no current tip, both texts are blanked instead of keeping the previous tip's
            // text.
            tipDescriptionText.text = "";
            tipTitleText.text = "";
        }
        else
        {
            tipDescriptionText.text = _currentTipData.GetDescription("");
            tipTitleText.text = _currentTipData.GetTitle();
        }
    }
}
