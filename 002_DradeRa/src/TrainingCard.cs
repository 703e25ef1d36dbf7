/*
 * Drives one training card. Initialize finds the child BaseCard, colors it by the training's task,
 * evaluates banners and sets the localized title. A click either launches the training directly on
 * launch cards or makes this card the single static selection, raising static events and saving
 * its key to PlayerPrefs. The static _currentlySelected is shared by every card, and destroying or
 * locking the selected card tells listeners. A saved-config event for the same base training drops
 * the cached config so the next read rebuilds it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingCard : MonoBehaviour, ITrainingCard
{
    /// <summary>
    /// Stores the TrainingKey cast to int.
    /// </summary>
    public const string LastSelectedPrefKey = "LastSelectedTraining";

    public static event System.Action<TrainingConfigData> OnCardSelected;
    public static event System.Action<TrainingCard> OnSelectionChanged;
    /// <summary>
    /// One selection shared across every TrainingCard instance.
    /// </summary>
    private static TrainingCard _currentlySelected;
    public static TrainingCard CurrentlySelected => _currentlySelected;

    [HideInInspector] public TrainingKey training;
    [HideInInspector] public bool launchOnClick;
    private bool _locked;
    private TrainingConfigData _trainingConfigData;
    /// <summary>
    /// Created on first read and created again after OnExternalConfigSaved clears it.
    /// </summary>
    public TrainingConfigData TrainingConfigData => _trainingConfigData ??= new TrainingConfigData(training, TrainingSource.UserSelected);

    [SerializeField] private CardHoverTilt _hoverTilt;
    [SerializeField] private GameObject _selectedHighlight;
    [SerializeField] private SelectedCardAnimation _selectedAnimation;
    [SerializeField] private SelectedCardBarAnimation _barAnimation;
    [SerializeField] private FavouriteIndicator _favouriteIndicator;

    private BaseCard _baseCard;
    private Color _cardColor = Color.white;
    public Color CardColor => _cardColor;
    public RectTransform RectTransform => (RectTransform)transform;

    void Awake()
    {
        TrainingConfigCardSavedEvent.OnSavedTraining += OnExternalConfigSaved;
    }

    void OnDestroy()
    {
        TrainingConfigCardSavedEvent.OnSavedTraining -= OnExternalConfigSaved;

        // Removing a handler that was never added does nothing, so this is fine even if Initialize
        // never ran.
        if (LocalizationManager.instance != null)
            LocalizationManager.instance.OnChangeLanguage -= UpdateTitle;

        // Clears the shared selection and sends null so listeners drop this card.
        if (_currentlySelected == this)
        {
            _currentlySelected = null;
            OnSelectionChanged?.Invoke(null);
        }
    }

    /// <summary>
    /// Initialize TrainingCard components
    /// </summary>
    public void Initialize()
    {
        // Get basecard
        _baseCard = GetComponentInChildren<BaseCard>();
        _baseCard?.SetTrainingCard(this);

        TrainingDefinitionSO def = TrainingDatabase.GetTraining(training);
        // A training missing from the database passes _MAX to get a color.
        TrainingTaskV2 task = def != null ? def.TaskV2 : TrainingTaskV2._MAX;
        _cardColor = ColorPalette.GetTaskColor(task);
        _baseCard?.SetColor(_cardColor);

        if (_favouriteIndicator == null)
            _favouriteIndicator = GetComponentInChildren<FavouriteIndicator>();

        _baseCard?.EvaluateBanners(training);

        UpdateTitle();

        LocalizationManager.instance.OnChangeLanguage += UpdateTitle;
    }

    private void UpdateTitle()
    {
        if (_baseCard == null || _baseCard.trainingText == null) return;

        // Variants share their base training's title, e.g. key "COMMON.TRAINING_" plus the base
        // key in upper case.
        TrainingKey baseKey = EasingUtil.GetBaseTrainingKey(training);
        _baseCard.trainingText.text = LocalizationManager.instance
            .GetLocalizedValue("COMMON.TRAINING_" + baseKey.ToString().ToUpper())
            .ToUpper();
    }

    /// <summary>
    /// Set training image
    /// </summary>
    /// <param name="sprite">Card image</param>
    public void SetImage(Sprite sprite)
    {
        if (_baseCard != null && _baseCard.image != null)
            _baseCard.image.sprite = sprite;
    }

    /// <summary>
    /// Start a training session
    /// </summary>
    public void OnStartTaskButton()
    {
        // Launch cards start the training straight away (unless locked) and never change the selection or saved
        // preference.
        if (launchOnClick)
        {
            if (!_locked)
                TrainingLoader.LoadTraining(TrainingConfigData, EasingUtil.GetTaskMode(training));
            return;
        }

        // Clears the previous card's visuals first so only one card looks selected.
        if (_currentlySelected != null && _currentlySelected != this)
            _currentlySelected.SetSelected(false);

        _currentlySelected = this;
        SetSelected(true);
        OnCardSelected?.Invoke(TrainingConfigData);
        OnSelectionChanged?.Invoke(this);
        // Saved after the events fire; later reads get the key as an int.
        PlayerPrefs.SetInt(LastSelectedPrefKey, (int)training);
    }

    public void OnInfoButton()
    {
    }

    public void OnSettingsButton()
    {
    }

    public void OnChampionSelectionButton()
    {
    }

    public void SetBannerActive(BannerSource source, bool active)
    {
        _baseCard?.SetBannerActive(source, active);
    }

    public void SetLocked()
    {
        _locked = true;
        _baseCard?.SetLockedVisual();
        _barAnimation?.SetLocked();
        // A locked card reports the Premium color, and if it is the selected card, listeners are
        // told to refresh.
        _cardColor = ColorPalette.GetColor(ColorPaletteSO.ColorCode.Premium);
        if (_currentlySelected == this)
            OnSelectionChanged?.Invoke(this);
    }

    /// <summary>
    /// Visual indication that card has been selected
    /// </summary>
    private void SetSelected(bool isSelected)
    {
        if (_hoverTilt != null)
            _hoverTilt.SetSelected(isSelected);

        // The animation takes precedence; the plain highlight object is used only without it.
        if (_selectedAnimation != null)
            _selectedAnimation.SetSelected(isSelected);
        else if (_selectedHighlight != null)
            _selectedHighlight.SetActive(isSelected);

        if (_barAnimation != null)
            _barAnimation.SetSelected(isSelected);

        if (_favouriteIndicator != null)
            _favouriteIndicator.SetSelected(isSelected);
    }

    private void OnExternalConfigSaved(TrainingKey savedKey)
    {
        // Compares base keys so every variant of the saved training reacts.
        if (EasingUtil.GetBaseTrainingKey(training) != savedKey) return;

        _trainingConfigData = null;
        // Only the selected card re-announces, handing out the rebuilt config.
        if (_currentlySelected == this)
            OnCardSelected?.Invoke(TrainingConfigData);
    }

}
