/*
 * Fills a popup from PopUpContentData: a task icon from a sprite list, localized header and body
 * keys, and an optional tutorial image sized to fit a 420 by 240 area. Each setter returns early
 * when its target reference or input is missing, so that part keeps whatever it showed before.
 * Every time the object is enabled, the CanvasGroup hides the popup until the end of that frame,
 * and then the layout of each RectTransform under the description panel is rebuilt.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class BuildablePopUp : PopupParent
{
    [SerializeField] private RectTransform _descriptionPanel;
    [SerializeField] private LocalizedTMP _headerText;
    [SerializeField] private LocalizedTMP _bodyText;
    [SerializeField] private Image        _taskIcon;
    [SerializeField] private SpriteListSO _taksIcons;
    [SerializeField] private Image        _tutorialImage;

    [SerializeField] private Toggle       _toggle;
    [SerializeField] private LocalizedTMP _toggleText;

    private CanvasGroup _canvasGroup = null;

    private void Awake()
    {
        // RequireComponent guarantees that this CanvasGroup exists, and Awake runs before
        // OnEnable, so SetVisibility can rely on it.
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        RebuildLayout();
    }

    public void Initialize(PopUpContentData popUpContentData)
    {
        SetTaskIcon(popUpContentData.TrainingTaskV2);
        SetHeaderKey(popUpContentData.HeaderKey);
        SetBodyKey(popUpContentData.BodyKey);
        SetImage(popUpContentData.Sprite);
    }

    public void SetTaskIcon(TrainingTaskV2 trainingTaskV2)
    {
        if (_taskIcon == null)
        {
            return;
        }

        // Maps the task to a slot in _taksIcons; a value not listed below keeps slot 0, the same
        // as Warmup.
        int spriteIndex = 0;
        switch (trainingTaskV2)
        {
            case TrainingTaskV2.Warmup:
                spriteIndex = 0;
                break;
            case TrainingTaskV2.Microgame:
                spriteIndex = 1;
                break;
            case TrainingTaskV2.MicrogamePro:
                spriteIndex = 2;
                break;
            case TrainingTaskV2._MAX:
                spriteIndex = 3;
                break;
        }

        _taskIcon.sprite = _taksIcons.GetSprite(spriteIndex);
    }

    public void SetHeaderKey(string headerKey)
    {
        if (_headerText == null || string.IsNullOrEmpty(headerKey))
        {
            return;
        }

        _headerText.SetKey(headerKey);
    }

    public void SetBodyKey(string bodyKey)
    {
        if (_bodyText == null || string.IsNullOrEmpty(bodyKey))
        {
            return;
        }

        _bodyText.SetKey(bodyKey);
    }

    private void SetImage(Sprite sprite)
    {
        if (sprite == null || _tutorialImage == null)
        {
            return;
        }
        
        _tutorialImage.gameObject.SetActive(true);
        _tutorialImage.sprite = sprite;

        // Compares the sprite's shape with 16:9. A wider sprite, such as bounds 32 by 9 (2 against
        // 1), becomes 420 by 240/2 = 120. A taller one, such as 16 by 18 (1 against 2), becomes
        // 420/2 = 210 by 240. An exact 16:9 sprite keeps the current sizeDelta.
        if (sprite.bounds.size.x / 16f > sprite.bounds.size.y / 9f)
        {
            _tutorialImage.rectTransform.sizeDelta = new Vector2(420f, 240f / (sprite.bounds.size.x / 16f / (sprite.bounds.size.y / 9f)));
        }
        else if (sprite.bounds.size.x / 16f < sprite.bounds.size.y / 9f)
        {
            _tutorialImage.rectTransform.sizeDelta = new Vector2(420f / (sprite.bounds.size.y / 9f / (sprite.bounds.size.x / 16f)), 240f);
        }
    }
    
    public void SetToggle(string toggleKey, Delegates.VoidBoolDelegate toggleListener)
    {
        if (_toggle == null || _toggleText == null || string.IsNullOrEmpty(toggleKey))
        {
            return;
        }
        
        _toggle.gameObject.SetActive(true);
        _toggle.onValueChanged.AddListener(toggleListener.Invoke);
        _toggleText.SetKey(toggleKey);
    }

    private void RebuildLayout()
    {
        if (_descriptionPanel == null)
        {
            return;
        }

        StartCoroutine(RebuildCoroutine());
    }

    private IEnumerator RebuildCoroutine()
    {
        SetVisibility(isVisible: false);
        // The popup stays transparent and ignores input until the end of this frame; only then is
        // it shown again and its layout forced.
        yield return new WaitForEndOfFrame();
        SetVisibility(isVisible: true);
        
        // Only active children are returned, together with the panel itself, and each one is
        // rebuilt on its own.
        RectTransform[] rectTransforms = _descriptionPanel.GetComponentsInChildren<RectTransform>();
        foreach (RectTransform rectTransform in rectTransforms)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
    }

    private void SetVisibility(bool isVisible)
    {
        _canvasGroup.alpha          = isVisible ? 1f : 0f;
        _canvasGroup.interactable   = isVisible;
        _canvasGroup.blocksRaycasts = isVisible;
    }
}
