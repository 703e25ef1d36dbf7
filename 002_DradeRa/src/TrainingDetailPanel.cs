/*
 * Shows the detail panel for whichever training card is selected, and launches that training
 * either directly or from a custom save. A selection arriving through the static
 * TrainingCard.OnCardSelected event fills the header, champion, tags and description, picks a task
 * mode and rebuilds the configuration items. Every later action reads from or clones
 * _currentConfigData, the selected training. ShowView toggles three views: normal, custom list and
 * custom create. Custom saves flow from the list (play, settings, delete) into a create or edit
 * view, whose commit writes through CustomDB and then launches the saved state. Static event
 * handlers are attached only while the panel is enabled, and button listeners are added once in
 * Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrainingDetailPanel : MonoBehaviour
{
    [Header("Header")]
    [SerializeField] private Image _previewImage;
    [SerializeField] private LocalizedTMP _titleText;
    [SerializeField] private TMPro.TMP_Text _tagsText;
    [SerializeField] private GameObject _topTrainingBadge;

    [Header("Champion")]
    [SerializeField] private GameObject _championRoot;
    [SerializeField] private Image _championIcon;
    [SerializeField] private Button _championButton;
    [SerializeField] private ChampionIconsListSO _championIconsList;

    [Header("About")]
    [SerializeField] private LocalizedTMP _descriptionText;

    [Header("Config Items")]
    [SerializeField] private Transform _configItemsParent;
    [SerializeField] private ConfigItemsListSO _configItemsList;
    [Header("Pre-placed Config Items")]
    [Tooltip("Config items that already exist in the card viewer instead of being spawned. " +
             "Each is hidden by default and only activated when the training declares its " +
             "matching arg key.")]
    [SerializeField] private List<PrePlacedConfigItem> _prePlacedConfigItems;

    [Header("Layout")]
    [SerializeField] private RectTransform _layoutRoot;
    [SerializeField] private SmartConfigZoneTiler _configZoneTiler;

    [Header("Buttons")]
    [SerializeField] private Button _playButton;
    [SerializeField] private Image _playButtonImage;
    [SerializeField] private Sprite _playButtonPremiumSprite;
    [SerializeField] private Button _customButton;
    [SerializeField] private Image _customButtonImage;
    [SerializeField] private Sprite _customButtonPremiumSprite;
    [SerializeField] private Button _createButton;
    [SerializeField] private Button _backButton;
    [SerializeField] private Button _newSaveButton;
    [SerializeField] private Button _showcaseButton;

    [Header("View Panels")]
    [SerializeField] private GameObject _normalView;
    [SerializeField] private GameObject _customView;
    [SerializeField] private GameObject _customCreateView;

    [Header("Custom Save States")]
    [SerializeField] private CustomSaveStatePopulator _customPopulator;
    [SerializeField] private CustomSaveCreatePanel _customCreatePanel;
    [SerializeField] private Transform _customConfigItemsParent;
    [SerializeField] private RectTransform _customLayoutRoot;

    [SerializeField] private Button _savedTab;
    [SerializeField] private Button _communityTab;

    [Header("Task Mode")]
    [SerializeField] private TrainingTypeSelector _normalTypeSelector;

    [Header("Custom Task Mode")]
    [SerializeField] private TrainingTypeSelector _customTypeSelector;

    /// <summary>
    /// Each value maps to one view GameObject in ShowView, which keeps exactly one of the assigned
    /// views active.
    /// </summary>
    private enum DetailView { Normal, CustomList, CustomCreate }
    /// <summary>
    /// The tab decides whether HandleSaveStatePlay attaches the save id to the launched config:
    /// only Saved does.
    /// </summary>
    private enum CustomTab { Saved, Community }

    /// <summary>
    /// Key is compared by exact string equality with a level key or an arg key in SpawnConfigItem,
    /// and the first matching entry wins.
    /// </summary>
    [System.Serializable]
    private struct PrePlacedConfigItem
    {
        public string Key;
        public BaseConfigurationItem Item;
    }

    /// <summary>
    /// Captured in Awake from the images' initial sprites so the non-premium look can be restored;
    /// these stay null when the image or the button is unassigned.
    /// </summary>
    private Sprite _customButtonNormalSprite;
    private Sprite _playButtonNormalSprite;
    /// <summary>
    /// Recomputed only in UpdatePlayButtonLockState, which leaves it unchanged while no training is
    /// selected.
    /// </summary>
    private bool _isPremiumLocked;
    /// <summary>
    /// Null until the first card is selected; most handlers return early while it is null.
    /// </summary>
    private TrainingConfigData _currentConfigData;
    /// <summary>
    /// A clone that the create/edit view works on, so edits there never touch _currentConfigData.
    /// </summary>
    private TrainingConfigData _createConfigData;
    private TaskModes _currentTaskMode;
    private TaskModes _customTaskMode;
    private DetailView _currentView;
    private CustomTab _currentTab;
    /// <summary>
    /// Null means the next commit creates a new save; otherwise the commit overwrites this state
    /// object in place.
    /// </summary>
    private CustomSaveState _editingState;
    /// <summary>
    /// Blocks a second commit while the database await is pending; reset in a finally block even
    /// when the await throws.
    /// </summary>
    private bool _committing;
    /// <summary>
    /// Set when a training is launched and never cleared here, so PopulatePanel ignores any card
    /// selection after that.
    /// </summary>
    private bool _launching;

    /// <summary>
    /// The normal sprites are read before any subscription handler can swap them, so they hold the
    /// images' default sprites.
    /// </summary>
    private void Awake()
    {
        if (_playButton != null)
        {
            _playButton.onClick.AddListener(OnPlayButton);
            if (_playButtonImage != null)
            {
                _playButtonNormalSprite = _playButtonImage.sprite;
            }
        }

        if (_customButton != null)
        {
            _customButton.onClick.AddListener(OnCustomButton);
            if (_customButtonImage != null)
                _customButtonNormalSprite = _customButtonImage.sprite;
        }

        if (_createButton != null)
            _createButton.onClick.AddListener(OnCreateButton);

        if (_backButton != null)
            _backButton.onClick.AddListener(OnBackButton);

        if (_newSaveButton != null)
            _newSaveButton.onClick.AddListener(OnNewSaveButton);

        if (_championButton != null)
            _championButton.onClick.AddListener(OnChampionButton);

        if (_showcaseButton != null)
            _showcaseButton.onClick.AddListener(OnShowcaseButton);

        if (_customPopulator != null)
        {
            // The populator's per-save actions (play, settings, delete) are routed to this panel's
            // handlers.
            _customPopulator.OnSaveStatePlay += HandleSaveStatePlay;
            _customPopulator.OnSaveStateSettings += HandleSaveStateSettings;
            _customPopulator.OnSaveStateDelete += HandleSaveStateDelete;
        }
        if (_customCreatePanel != null)
            _customCreatePanel.OnBack += HandleCreateBack;
        if (_customTypeSelector != null)
            _customTypeSelector.ModeChanged += HandleCustomModeChanged;

        if (_savedTab != null)
            _savedTab.onClick.AddListener(OnSavedTab);
        if (_communityTab != null)
            _communityTab.onClick.AddListener(OnCommunityTab);

        // Pre-placed items start hidden and are only shown by SpawnConfigItem when a training
        // declares their key.
        DeactivatePrePlacedItems();
    }

    private void HandleCreateBack()
    {
        ShowView(DetailView.CustomList);
    }

    /// <summary>
    /// Launches a custom save on a fresh clone, so the selected training's data is never mutated.
    /// The source, overrides JSON and optional id are set before the stored config snapshot is
    /// applied. The training loads with the save's own task mode, not the selector's.
    /// CommitCustomSave also ends here, so a committed save is launched straight away.
    /// </summary>
    private void HandleSaveStatePlay(CustomSaveState state)
    {
        if (_currentConfigData == null || state == null) return;
        TrainingConfigData data = TrainingConfigData.Clone(_currentConfigData);
        data.trainingSource = TrainingSource.Custom;
        data.customSaveOverridesJson = state.overridesJson;
        if (_currentTab == CustomTab.Saved)
            data.customSaveStateId = state.id;
        CustomSaveConfigSnapshot.Apply(state.configJson, data);
        TrainingLoader.LoadTraining(data, state.taskMode);
    }

    /// <summary>
    /// Static events are attached here and detached in OnDisable, so a disabled panel does not
    /// react to card selections or subscription changes.
    /// </summary>
    private void OnEnable()
    {
        TrainingCard.OnCardSelected += PopulatePanel;
        TrainingTypeSelector.OnModeChanged += HandleModeChanged;
        SubscriptionHandler.OnSubscriptionStatusChanged += UpdateCustomButtonColor;
        SubscriptionHandler.OnSubscriptionStatusChanged += UpdatePlayButtonLockState;
    }

    private void OnDisable()
    {
        TrainingCard.OnCardSelected -= PopulatePanel;
        TrainingTypeSelector.OnModeChanged -= HandleModeChanged;
        SubscriptionHandler.OnSubscriptionStatusChanged -= UpdateCustomButtonColor;
        SubscriptionHandler.OnSubscriptionStatusChanged -= UpdatePlayButtonLockState;
    }

    /// <summary>
    /// The normal view's items are rebuilt on a mode change because the level item depends on it,
    /// e.g. SURVIVAL shows SURVIVAL_RECORD instead of LEVEL.
    /// </summary>
    private void HandleModeChanged(TaskModes mode)
    {
        _currentTaskMode = mode;

        if (_currentConfigData != null)
        {
            RebuildConfigItems(_currentConfigData, _configItemsParent, _currentTaskMode);
            if (_layoutRoot != null)
                LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutRoot);
        }
    }

    /// <summary>
    /// Outside the create view the mode is only stored; it is used the next time that view
    /// rebuilds.
    /// </summary>
    private void HandleCustomModeChanged(TaskModes mode)
    {
        _customTaskMode = mode;

        if (_currentView == DetailView.CustomCreate && _createConfigData != null)
        {
            RebuildConfigItems(_createConfigData, _customConfigItemsParent, _customTaskMode);
            RebuildCustomLayout();
        }
    }

    /// <summary>
    /// Subscribed users get the normal sprite in white; others get the premium sprite tinted light
    /// grey.
    /// </summary>
    private void UpdateCustomButtonColor(bool hasValidSubscription)
    {
        if (_customButtonImage == null) return;

        _customButtonImage.sprite = hasValidSubscription
            ? _customButtonNormalSprite
            : _customButtonPremiumSprite;

        _customButtonImage.color = hasValidSubscription
            ? Color.white
            : new Color(0.85f, 0.85f, 0.85f);
    }

    /// <summary>
    /// The play button locks only when the user has no valid subscription and the base training is
    /// not free. The flag is still updated when no image is assigned, because OnPlayButton depends
    /// on it.
    /// </summary>
    private void UpdatePlayButtonLockState(bool hasValidSubscription)
    {
        if (_currentConfigData == null) return;

        TrainingKey baseKey = EasingUtil.GetBaseTrainingKey(_currentConfigData.trainingTitle.trainingKey);
        _isPremiumLocked = !hasValidSubscription && !TrainingStatus.IsTrainingFree(baseKey);

        if (_playButtonImage == null) return;

        _playButtonImage.sprite = _isPremiumLocked ? _playButtonPremiumSprite : _playButtonNormalSprite;
        _playButtonImage.color = _isPremiumLocked
            ? new Color(0.85f, 0.85f, 0.85f)
            : Color.white;
    }

    /// <summary>
    /// Both localization keys come from the upper-cased base key name. For example, a base key
    /// named Aim gives "COMMON.TRAINING_AIM" for the title and "COMMON.TRAINING_AIM_INFO" for the
    /// description.
    /// </summary>
    private void PopulatePanel(TrainingConfigData configData)
    {
        if (_launching)
            return;

        _currentConfigData = configData;

        TrainingTitle trainingTitle = configData.trainingTitle;
        TrainingKey baseKey = EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey);
        string localizationKeyBase = "COMMON.TRAINING_" + baseKey.ToString().ToUpper();

        if (_previewImage != null)
        {
            // The preview image is disabled when the definition or its card image is missing, so
            // no blank sprite is shown.
            Sprite sprite = trainingTitle.DefinitionSO?.CardImage;
            _previewImage.sprite = sprite;
            _previewImage.enabled = sprite != null;
        }
        if (_titleText != null)
            _titleText.SetKey(localizationKeyBase);
        if (_tagsText != null)
            _tagsText.text = BuildTagsString(trainingTitle);
        if (_topTrainingBadge != null)
            _topTrainingBadge.SetActive(TrainingStatus.IsTrainingFeatured(trainingTitle.trainingKey));
        if (_descriptionText != null)
            _descriptionText.SetKey(localizationKeyBase + "_INFO");
        RefreshChampion(configData);

        if (_customButton != null)
        {
            // The button's parent is toggled when there is one, so any wrapper around the button
            // hides with it.
            GameObject target = _customButton.transform.parent != null
                ? _customButton.transform.parent.gameObject
                : _customButton.gameObject;
            target.SetActive(HasCustomAvailable(configData));
        }
        if (_showcaseButton != null)
            _showcaseButton.gameObject.SetActive(!string.IsNullOrEmpty(TrainingShowCase.GetVideoURL(baseKey)));

        // Both refreshes run here with the current status because the subscription event only
        // fires on a change.
        UpdateCustomButtonColor(SubscriptionHandler.HasValidSubscription());
        UpdatePlayButtonLockState(SubscriptionHandler.HasValidSubscription());

        bool hasSurvival = HasSurvivalMode(trainingTitle.DefinitionSO);
        // Uses the last mode played for this base key, or the selector's current mode as a
        // fallback. The mode is then forced to TRAINING when survival is unavailable.
        _currentTaskMode = TrainingTypeSelector.GetLastPlayedMode(
            baseKey.ToString(), fallback: TrainingTypeSelector.CurrentMode);
        if (!hasSurvival) _currentTaskMode = TaskModes.TRAINING;

        ShowView(DetailView.Normal);
        if (_normalTypeSelector != null)
        {
            _normalTypeSelector.SetModeAvailable(TaskModes.SURVIVAL, hasSurvival);
            _normalTypeSelector.SetMode(_currentTaskMode);
        }
        // The layout is rebuilt immediately after the items are spawned so sizes are correct in
        // the same frame.
        RebuildConfigItems(configData, _configItemsParent, _currentTaskMode);

        if (_layoutRoot != null)
            LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutRoot);
    }

    /// <summary>
    /// Loops over every defined flag value except None and All, adding each one whose bits overlap
    /// the training's flags. For example, flags A|B give "A · B". A composite value other than All
    /// would also be added if any of its bits match.
    /// </summary>
    private static string BuildTagsString(TrainingTitle trainingTitle)
    {
        List<string> tags = new List<string>();
        TrainingSkillFlags flags = trainingTitle.trainingSkillFlags;

        foreach (TrainingSkillFlags flag in System.Enum.GetValues(typeof(TrainingSkillFlags)))
        {
            switch (flag)
            {
                case TrainingSkillFlags.None:
                case TrainingSkillFlags.All:
                    break;
                default:
                    if ((flags & flag) != 0)
                        tags.Add(flag.ToString().ToUpper());
                    break;
            }
        }

        return string.Join(" · ", tags);
    }

    /// <summary>
    /// Clears and respawns a parent's items. The pre-placed items are one shared set, so a rebuild
    /// for either parent hides all of them before re-showing those whose keys the new config uses.
    /// </summary>
    private void RebuildConfigItems(TrainingConfigData configData, Transform parent, TaskModes taskMode)
    {
        if (parent == null)
            return;

        foreach (Transform child in parent)
        {
            // Destroy only takes effect at the end of the frame, so children are deactivated first
            // to drop them from view and layout right away.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        DeactivatePrePlacedItems();

        // When no prefab list is assigned, the parent is still cleared but nothing is spawned.
        if (_configItemsList == null)
            return;

        var placedItems = new List<(string key, BaseConfigurationItem item)>();

        string levelKey = null;
        // A level item is added only in survival mode or for trainings with levels. Weekly
        // routines always get LOCKED_LEVEL. For example, a non-routine training with levels in
        // TRAINING mode gets LEVEL.
        if (taskMode == TaskModes.SURVIVAL || configData.trainingTitle.HasLevels)
        {
            if (configData.trainingSource == TrainingSource.WeeklyRoutine)
                levelKey = "LOCKED_LEVEL";
            else if (taskMode == TaskModes.SURVIVAL)
                levelKey = "SURVIVAL_RECORD";
            else
                levelKey = "LEVEL";
        }

        // The level item is spawned before the arg items, so it comes first in the list handed to
        // the tiler.
        var levelItem = levelKey != null ? SpawnConfigItem(levelKey, configData, parent) : null;
        if (levelItem != null)
            placedItems.Add((levelKey, levelItem));

        foreach (var pair in configData.args)
        {
            var spawned = SpawnConfigItem(pair.Key, configData, parent);
            if (spawned != null)
                placedItems.Add((pair.Key, spawned));
        }

        // Only spawned items reach the tiler; pre-placed ones keep their fixed layout because
        // SpawnConfigItem returns null for them.
        _configZoneTiler?.Tile(placedItems);
    }

    private void DeactivatePrePlacedItems()
    {
        if (_prePlacedConfigItems == null) return;
        foreach (var prePlaced in _prePlacedConfigItems)
        {
            if (prePlaced.Item != null)
                prePlaced.Item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns null both for pre-placed items and for keys with no prefab, so callers cannot tell
    /// these two cases apart.
    /// </summary>
    private BaseConfigurationItem SpawnConfigItem(string key, TrainingConfigData configData,
                                                  Transform parent)
    {
        if (_configItemsList == null) return null;

        if (_prePlacedConfigItems != null)
        {
            // FirstOrDefault on this struct yields a default entry with a null Item when nothing
            // matches, which is why Item is checked rather than the result.
            var prePlaced = _prePlacedConfigItems.FirstOrDefault(prePlaced => prePlaced.Key == key);
            if (prePlaced.Item != null)
            {
                prePlaced.Item.gameObject.SetActive(true);
                prePlaced.Item.Initialize(configData);
                // Pre-placed items use a fixed layout in the card viewer panel.
                return null;
            }
        }

        BaseConfigurationItem itemPrefab = _configItemsList.GetConfigurationItem(key);
        if (itemPrefab == null) return null;

        // Each spawned item is initialized with the config it must display before it is returned.
        BaseConfigurationItem spawned = Instantiate(itemPrefab, parent).GetComponent<BaseConfigurationItem>();
        spawned.Initialize(configData);
        return spawned;
    }

    /// <summary>
    /// A champion is shown only for MOBA tasks that have a champion asset; the icon is updated only
    /// when shown.
    /// </summary>
    private void RefreshChampion(TrainingConfigData configData)
    {
        bool isMOBA = EasingUtil.IsTaskMOBA(configData.trainingTitle.trainingTaskV2);
        bool hasChampion = isMOBA && configData.championSO != null;
        if (_championRoot != null) _championRoot.SetActive(hasChampion);
        if (hasChampion && _championIcon != null && _championIconsList != null)
            _championIcon.sprite = _championIconsList.GetSprite(configData.championSO.keyName);
    }

    public void OnChampionButton()
    {
        if (_currentConfigData == null) return;
        // Passes the live selected config, not a clone.
        TrainingChampionSelectionFactory.instance.OpenConfiguration(_currentConfigData);
    }

    public void OnShowcaseButton()
    {
        if (_currentConfigData == null) return;
        TrainingShowCase.OpenTrainingVideoInBrowser(
            EasingUtil.GetBaseTrainingKey(_currentConfigData.trainingTitle.trainingKey));
    }

    /// <summary>
    /// A premium-locked play opens the paywall instead. Otherwise the mode is saved as this
    /// training's last-played mode before loading, and further card selections are frozen.
    /// </summary>
    public void OnPlayButton()
    {
        if (_currentConfigData == null)
            return;

        if (_isPremiumLocked)
        {
            OpenGetPremiumPopup(PaywallSource.trainingPlay);
            return;
        }

        TrainingTypeSelector.SetLastPlayedMode(CurrentBaseKey(), _currentTaskMode);
        _launching = true;
        TrainingLoader.LoadTraining(_currentConfigData, _currentTaskMode);
    }

    public void OnCreateButton()
    {
        CommitCustomSave();
    }

    /// <summary>
    /// The subscription is checked fresh here rather than through the cached play-lock flag; the
    /// custom list always opens on the Saved tab.
    /// </summary>
    public void OnCustomButton()
    {
        if (_currentConfigData == null) return;

        if (!SubscriptionHandler.HasValidSubscription())
        {
            OpenGetPremiumPopup(PaywallSource.trainingCustom);
            return;
        }

        ShowView(DetailView.CustomList);
        ShowCustomTab(CustomTab.Saved);
    }

    public void OnSavedTab()
    {
        ShowCustomTab(CustomTab.Saved);
    }

    public void OnCommunityTab()
    {
        ShowCustomTab(CustomTab.Community);
    }

    /// <summary>
    /// The chosen tab is recorded even though no list is shown without a populator, because
    /// HandleSaveStatePlay reads it.
    /// </summary>
    private void ShowCustomTab(CustomTab tab)
    {
        if (_currentConfigData == null) return;

        _currentTab = tab;
        if (tab == CustomTab.Saved)
            PopulateCustomList();
        else if (_customPopulator != null)
            _customPopulator.PopulateCommunity(CurrentBaseKey());
    }

    /// <summary>
    /// True when the training both supports and shows the survival mode.
    /// </summary>
    private static bool HasSurvivalMode(TrainingDefinitionSO def)
    {
        return def != null && def.HasMode(TaskModes.SURVIVAL) && def.ShowMode(TaskModes.SURVIVAL);
    }

    /// <summary>
    /// Returns false for a null config or a training without a definition.
    /// </summary>
    private bool HasCustomAvailable(TrainingConfigData configData)
    {
        TrainingDefinitionSO def = configData != null ? configData.trainingTitle.DefinitionSO : null;
        return def != null && def.HasCustomMode;
    }

    /// <summary>
    /// Uses the singleton instance first, then searches the scene, and only logs a warning when
    /// neither is found.
    /// </summary>
    private void OpenGetPremiumPopup(PaywallSource source)
    {
        GetPremiumPopUpGenerator premiumPopup = GetPremiumPopUpGenerator.instance
            ?? FindObjectOfType<GetPremiumPopUpGenerator>();

        if (premiumPopup != null)
        {
            premiumPopup.OpenGetPremiumPopUp(source, _currentConfigData);
            return;
        }

        Debug.LogWarning(">>>TrainingDetailPanel: BuySubscriptionPopUpGenerator not found.");
    }

    public void OnBackButton()
    {
        ShowView(DetailView.Normal);
    }

    /// <summary>
    /// Clears the editing state so the commit creates a new save, then opens an empty-named form on
    /// a clone in the current normal mode.
    /// </summary>
    public void OnNewSaveButton()
    {
        if (_currentConfigData == null) return;
        _editingState = null;
        OpenCreateEditView(TrainingConfigData.Clone(_currentConfigData), "", _currentTaskMode);
    }

    /// <summary>
    /// Opens the form in edit mode, with the save's stored config applied to a clone of the current
    /// training.
    /// </summary>
    private void HandleSaveStateSettings(CustomSaveState state)
    {
        if (_currentConfigData == null || state == null) return;

        _editingState = state;
        TrainingConfigData cfg = TrainingConfigData.Clone(_currentConfigData);
        CustomSaveConfigSnapshot.Apply(state.configJson, cfg);
        OpenCreateEditView(cfg, state.name, state.taskMode);
    }

    /// <summary>
    /// When the type selector is shown, this method does not rebuild items itself.
    /// HandleCustomModeChanged does so on ModeChanged, and only while _currentView is CustomCreate,
    /// which ShowView above has already set. In edit mode the selector is hidden, so the saved mode
    /// stays fixed.
    /// </summary>
    private void OpenCreateEditView(TrainingConfigData config, string name, TaskModes mode)
    {
        bool hasSurvival = HasSurvivalMode(_currentConfigData?.trainingTitle.DefinitionSO);
        if (!hasSurvival) mode = TaskModes.TRAINING;

        _createConfigData = config;
        _customTaskMode = mode;
        ShowView(DetailView.CustomCreate);
        if (_customCreatePanel != null)
            _customCreatePanel.SetName(name);

        bool isEdit = _editingState != null;
        if (_customTypeSelector != null)
            _customTypeSelector.gameObject.SetActive(!isEdit);
        if (_customTypeSelector != null && !isEdit)
        {
            _customTypeSelector.SetModeAvailable(TaskModes.SURVIVAL, hasSurvival);
            _customTypeSelector.SetMode(mode);
        }
        else
        {
            RebuildConfigItems(_createConfigData, _customConfigItemsParent, _customTaskMode);
            RebuildCustomLayout();
        }
    }

    private void HandleSaveStateDelete(CustomSaveState state)
    {
        if (state == null) return;

        // Both popup buttons close the modal; only confirm deletes.
        UnityAction onConfirm = () =>
        {
            PopupsManager.instance.Close();
            DeleteSave(state.id);
        };
        UnityAction onDismiss = () =>
        {
            PopupsManager.instance.Close();
        };

        PopupsManager.instance.OpenModalPopUp(
            "POPUP.DELETE_CUSTOM_SAVE", onConfirm, onDismiss);
    }

    /// <summary>
    /// The saved list is refreshed only after the delete has completed.
    /// </summary>
    private async void DeleteSave(string id)
    {
        await CustomDB.DeleteSaveState(id);
        PopulateCustomList();
    }

    /// <summary>
    /// The name must pass validation before anything is written. A new save stores an empty
    /// override list and the create config. An edit mutates the existing state object before
    /// updating it. If the database call throws, the launch below does not happen.
    /// </summary>
    private async void CommitCustomSave()
    {
        if (_committing || _customCreatePanel == null) return;
        if (!_customCreatePanel.ValidateName()) return;

        string name = _customCreatePanel.Name;
        _committing = true;

        CustomSaveState saved;
        try
        {
            if (_editingState == null)
            {
                saved = await CustomDB.CreateSaveState(
                    CurrentBaseKey(), name, new List<DradeRa.ValueOverride>(), _createConfigData,
                    _customTaskMode);
            }
            else
            {
                _editingState.name = name;
                _editingState.configJson = CustomSaveConfigSnapshot.Capture(_createConfigData);
                _editingState.taskMode = _customTaskMode;
                await CustomDB.UpdateSaveState(_editingState);
                saved = _editingState;
            }
        }
        finally
        {
            _committing = false;
        }
        HandleSaveStatePlay(saved);
    }

    /// Forces a layout rebuild by toggling the root off and on.
    private void RebuildCustomLayout()
    {
        if (_customLayoutRoot == null) return;

        _customLayoutRoot.gameObject.SetActive(false);
        _customLayoutRoot.gameObject.SetActive(true);
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_customLayoutRoot);
    }

    private void PopulateCustomList()
    {
        if (_customPopulator != null && _currentConfigData != null)
            _customPopulator.Populate(CurrentBaseKey());
    }

    /// <summary>
    /// Assumes _currentConfigData is not null, so callers check that first.
    /// </summary>
    private string CurrentBaseKey()
    {
        return EasingUtil.GetBaseTrainingKey(_currentConfigData.trainingTitle.trainingKey).ToString();
    }

    private void ShowView(DetailView view)
    {
        _currentView = view;

        if (_normalView != null)
            _normalView.SetActive(view == DetailView.Normal);
        if (_customView != null)
            _customView.SetActive(view == DetailView.CustomList);
        if (_customCreateView != null)
            _customCreateView.SetActive(view == DetailView.CustomCreate);
    }
}
