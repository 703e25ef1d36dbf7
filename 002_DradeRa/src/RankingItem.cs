using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// A leaderboard row. Podium colours, the runner colour and the player's plate all go through
/// ShowTier, and tweens use unscaled time.
/// </summary>
public class RankingItem : MonoBehaviour
{
    //Components
    public TextMeshProUGUI orderTMP;
    public Image iconImage;
    public TextMeshProUGUI usernameTMP;
    public TextMeshProUGUI scoreTMP;

    [Tooltip("Optional: the champion's name, shown only when there is no icon for it.")]
    public TextMeshProUGUI championTMP;

    [SerializeField] Image _championIcon;
    [Tooltip("Optional: the icon's rounded frame, shown and hidden with it.")]
    [SerializeField] GameObject _championFrame;
    [SerializeField] Image _highlightedRankingBackground;

    /// <summary>
    /// Position n takes _podiumColors[n - 1], so the array's length sets how many top places count
    /// as podium.
    /// </summary>
    [Header("Top three (optional)")]
    [Tooltip("Gold, silver, bronze.")]
    [SerializeField]
    Color[] _podiumColors = { new Color(1f, 0.78f, 0.24f), new Color(0.78f, 0.83f, 0.9f), new Color(0.87f, 0.55f, 0.3f) };

    [Header("Your row")]
    [Tooltip("Plate of the player's own row, kept over any top three plate.")]
    [SerializeField]
    Color _meColor = new Color(0.62f, 0.4f, 1f, 1f);

    [Header("Loading (optional)")]
    [Tooltip("Placeholder bars shown while the board loads, with a SkeletonPulse.")]
    [SerializeField] SkeletonPulse _skeleton;

    // The plate behind the row and its accent, both coloured by ShowTier.
    [SerializeField] Image _podiumPlate;
    [SerializeField] Image _podiumAccent;

    // The shine that crosses a top three row, left to right.
    [SerializeField] RectTransform _podiumShine;

    /// <summary>
    /// Placeholder row i waits i × 0.08 s, so row 5 starts pulsing at 0.4 s.
    /// </summary>
    const float SKELETON_STAGGER_SECONDS = 0.08f;

    const float ENTER_SECONDS = 0.25f;
    /// <summary>
    /// Row 10 starts its fade at 0.3 s and its shine after the 0.25 s fade, at 0.55 s plus the
    /// podium stagger.
    /// </summary>
    const float ENTER_STAGGER_SECONDS = 0.03f;
    const float TIER_FADE_SECONDS = 0.2f;
    const float SHINE_SECONDS = 0.9f;
    const float SHINE_STAGGER_SECONDS = 0.12f;
    const float FLYBY_STRETCH = 2.6f;
    const float FLYBY_BAR_BRIGHTNESS = 2f;

    CanvasGroup _group;
    Color _orderColor;
    Image _frameImage;
    Color _frameColor;

    // Plate colour of a running row that is off the podium.
    Color? _runnerColor;
    /// <summary>
    /// This is null until the first ShowTier, which uses that to capture the design colours once.
    /// </summary>
    Color? _tierColor;
    int? _position;
    bool _isMe;

    // Showing a scoreboard item
    public void SetValue(TrainingTitle trainingTitle, LeaderBoardEntry leaderBoardEntry, Sprite championIcon = null)
    {
        SetLoading(false);
        // A missing position prints "-" and clears any tier colour.
        orderTMP.text = leaderBoardEntry.position.HasValue ? $"{leaderBoardEntry.position}." : "-";
        ShowTier(leaderBoardEntry.position);
        usernameTMP.text = leaderBoardEntry.username;
        scoreTMP.text = trainingTitle.ScoreRepresentationFunction(leaderBoardEntry.score);
        SetChampion(leaderBoardEntry.championKey, championIcon);
    }

    // An animated placeholder row, while the board is loading.
    public void SetSkeleton(int index)
    {
        SetMessage("");
        SetLoading(true);
        if (_skeleton) _skeleton.Delay = index * SKELETON_STAGGER_SECONDS;
    }

    // A single line in place of the score: empty, or an error.
    public void SetMessage(string message)
    {
        SetLoading(false);
        orderTMP.text = "";
        ShowTier(null);
        usernameTMP.text = message;
        scoreTMP.text = "";
        SetChampion(null, null);
    }

    // The podium colour of a position, if the position is on it.
    public bool TryGetPodiumColor(int? position, out Color color)
    {
        // Only positions 1 to the array length count. Null, zero, negative or larger positions
        // give clear and false.
        bool podium = position.HasValue && position.Value >= 1 && position.Value <= _podiumColors.Length;
        color = podium ? _podiumColors[position.Value - 1] : Color.clear;
        return podium;
    }

    // A row fading in, staggered by its index, followed by its shine.
    public void PlayEnter(int index)
    {
        float delay = index * ENTER_STAGGER_SECONDS;
        CanvasGroup group = Group();
        // Alpha is set to 0 first, so the row does not show during the delay. SetLink ends the
        // tween if the row is destroyed.
        group.alpha = 0f;
        group.DOFade(1, ENTER_SECONDS).SetDelay(delay).SetEase(Ease.OutQuad).SetUpdate(true).SetLink(gameObject);
        PlayShine(delay + ENTER_SECONDS);
    }

    // A single light crossing a podium row, left to right.
    // Does nothing on rows that are not on the podium.
    public void PlayShine(float delay)
    {
        // This uses the position stored by the last ShowTier, so it must run after SetValue or
        // ShowRolling.
        if (!_podiumShine || !TryGetPodiumColor(_position, out Color color)) return;

        // Starts just off the left edge and runs to the row's right edge.
        float shineWidth = _podiumShine.rect.width;

        // Killing the earlier run lets a replay restart from the left edge.
        _podiumShine.DOKill();
        _podiumShine.anchoredPosition = new Vector2(-shineWidth, 0f);

        // Delays stack by place: position 3 with delay 0.25 waits 0.25 + 2 × 0.12 = 0.49 s. The
        // shine is shown only while it moves.
        _podiumShine.DOAnchorPosX(((RectTransform)transform).rect.width, SHINE_SECONDS)
            .SetDelay(delay + (_position.Value - 1) * SHINE_STAGGER_SECONDS)
            .SetEase(Ease.InOutSine)
            .SetUpdate(true)
            .SetLink(gameObject)
            .OnStart(() => _podiumShine.gameObject.SetActive(true))
            .OnComplete(() => _podiumShine.gameObject.SetActive(false));
    }


    // Hides the whole row while it is rebuilt.
    public void SetHidden(bool hidden)
    {
        Group().alpha = hidden ? 0f : 1f;
    }

    // A row whose score is scrolling to meet its destination: off the
    // podium, its plate takes the given colour.
    public void SetRunner(Color color, float fade)
    {
        // Stored for later calls as well. A podium position still takes its podium colour over
        // this one.
        _runnerColor = color;
        ShowTier(_position, fade);
    }

    // Showing a score rolling up during a board change.
    public void ShowRolling(int position, string score)
    {
        orderTMP.text = $"{position}.";
        scoreTMP.text = score;
        ShowTier(position, TIER_FADE_SECONDS);
    }

    // A score animating up after a fresh total.
    public void ShowScore(string score)
    {
        scoreTMP.text = score;
    }

    // The row's placeholder turned into motion blur: stretched along the
    // fling and brightened so the blur reads as energy.
    public void SetFlyby()
    {
        // SetSkeleton clears the texts, tier and champion before the placeholder is reused.
        SetSkeleton(0);
        if (!_skeleton) return;

        // Keeps the flicker of the pulse off: a sweep should move, not throb.
        _skeleton.enabled = false;
        // This expects a CanvasGroup on the skeleton object.
        _skeleton.GetComponent<CanvasGroup>().alpha = 1f;
        foreach (Image bar in _skeleton.GetComponentsInChildren<Image>())
        {
            Color brighter = bar.color;
            // The alpha is multiplied in place, so 0.3 becomes 0.6, and each call doubles it
            // again.
            brighter.a *= FLYBY_BAR_BRIGHTNESS;
            bar.color = brighter;
        }
    }

    // blur stretches the row along the fling, alpha fades it out at the end.
    public void SetBlur(float blur, float alpha)
    {
        // Only the y scale grows: blur 1 gives 1 + 2.6 = 3.6.
        if (_skeleton) _skeleton.transform.localScale = new Vector3(1f, 1f + blur * FLYBY_STRETCH, 1f);
        Group().alpha = alpha;
    }

    // Colours the row for the position: the podium colour, else the runner
    // colour, else clear. The player's own row keeps its "your row" plate.
    void ShowTier(int? position, float fade = 0)
    {
        _position = position;
        bool podium = TryGetPodiumColor(position, out Color tier);
        Color color = podium ? tier : (_runnerColor ?? Color.clear);
        // An unchanged colour skips the fades, but _position has already been updated above.
        if (color == _tierColor) return;

        // First call keeps the design colours for the reset.
        if (!_tierColor.HasValue)
        {
            // The colours captured here are what off-podium rows return to.
            _orderColor = orderTMP.color;
            _frameImage = _championFrame ? _championFrame.GetComponent<Image>() : null;
            if (_frameImage) _frameColor = _frameImage.color;
        }
        _tierColor = color;

        // The ladder number and the avatar frame take the tier colour, and go
        // back to their design colours off the podium. With no fade, colours
        // are set outright.
        FadeTo(orderTMP, podium ? tier : _orderColor, fade);
        FadeTo(_frameImage, podium ? tier : _frameColor, fade);
        // Off the podium, tier is clear, so the icon is faded to transparent.
        FadeTo(iconImage, tier, fade);
        // The player's own row keeps its plate, while the accent still follows the tier.
        FadeTo(_podiumPlate, _isMe ? _meColor : color, fade);
        FadeTo(_podiumAccent, color, fade);
    }

    static void FadeTo(Graphic graphic, Color color, float fade)
    {
        if (!graphic) return;
        // Any running colour tween is killed so it cannot overwrite the new colour.
        graphic.DOKill();
        if (fade <= 0)
        {
            graphic.color = color;
            return;
        }
        graphic.DOColor(color, fade).SetUpdate(true).SetLink(graphic.gameObject);
    }

    CanvasGroup Group()
    {
        // Cached after the first lookup; a CanvasGroup is added if the row has none.
        if (_group == null && !TryGetComponent(out _group))
        {
            _group = gameObject.AddComponent<CanvasGroup>();
        }
        return _group;
    }

    // The rounded frame hides with its icon; without an icon the champion
    // is shown by name.
    void SetChampion(string championKey, Sprite icon)
    {
        // Both are checked with Unity's null test, so a destroyed icon counts as missing.
        bool hasIcon = _championIcon && icon;
        if (_championIcon)
        {
            // The frame, if assigned, is toggled in place of the icon object itself.
            _championIcon.sprite = icon;
            (_championFrame ? _championFrame : _championIcon.gameObject).SetActive(hasIcon);
        }
        if (championTMP)
        {
            // The name shows only when there is no icon and a key is given.
            championTMP.text = hasIcon || string.IsNullOrEmpty(championKey)
                ? ""
                : RankingDisplayer.ChampionName(championKey);
        }
    }

    // Called when this user scoreboard result is from the local player.
    public void SetHighlighted()
    {
        _highlightedRankingBackground.enabled = true;
        _isMe = true;
        // This is set at once; later ShowTier calls keep it through _isMe.
        FadeTo(_podiumPlate, _meColor, 0f);
    }

    void SetLoading(bool skeleton)
    {
        if (_skeleton) _skeleton.gameObject.SetActive(skeleton);
    }
}
