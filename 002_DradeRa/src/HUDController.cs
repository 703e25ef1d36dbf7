/*
 * Drives the in-training champion HUD. It binds to the player's champion when one already exists
 * or when MobaTrainingParent announces it, then mirrors health, resolved stats, smite damage,
 * ability slots, buffs and cast progress from that champion's events. Selecting an actor through
 * the champion's mouse controller opens an info panel that follows the actor's health, death,
 * destruction and health-bar visibility until another actor is chosen or the panel is hidden.
 * Camera lock, mouse restriction and autoattack statistics widgets follow user settings in
 * PlayerDB, and key binding labels refresh when the key map loads or spells swap. Coroutines on
 * this component time the cast bar and the short ability messages.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HUDController : HUDControllerParent
{
    [Header("Champion")]
    [Header("Sliders")]
    public Slider healthSlider, manaSlider;
    public TMP_Text healthSliderText, manaSliderText;

    [SerializeField]
    private AttackVisualizer _attackVisualizer;
    [SerializeField]
    
    private DeviationVisualizer _deviationVisualizer;
    [SerializeField]
    
    private AttackStatistics _attackStatistics;
    [Header("Champion Stats")]
    [SerializeField]
    private TMP_Text damageText;
    [SerializeField]
    private TMP_Text abilityPowerText;
    [SerializeField]
    private TMP_Text armorText;
    [SerializeField]
    private TMP_Text magicResistanceText;
    [SerializeField]
    private TMP_Text attackSpeedText;
    [SerializeField]
    private TMP_Text abilityHasteText;
    [SerializeField]
    private TMP_Text attackRangeText;
    [SerializeField]
    private TMP_Text movementSpeedText;
    public Image championImage;
    [SerializeField]
    private ChampionIconsListSO _championIcons;

    [Header("Abilities")]
    public CasteableSlotUI[] abilitySlots;
    public Slider castingSlider;
    public TMP_Text abilityInformationText;
    [Space(10)]
    [Header("Training")]    
    public TMP_Text timeText;
    [Space(10)]
    [Header("Training")]    
    public TMP_Text alertText;
    [SerializeField]
    private GameObject _autoattacksPanel;
    [SerializeField]
    private GameObject _aaStatisticsToggleButton;

    [SerializeField]
    [Header("Camera Lock Info")]
    [Space(10)]
    [Space(10)]
    private GameObject _cameraLockInfo;
    [SerializeField]
    private TMP_Text _cameraLockText;
    [SerializeField]
    private Toggle _cameraLockToggle;
    [SerializeField]
    private Image _cameraLockImage;

    [Space(10)]
    [Header("Mouse Restriction Info")]
    [Space(10)]
    [SerializeField]
    private MovementRestrictionHUDManager _movementRestrictionPanel;
    public GameObject _mouseRestrictionSettingsPanel;
    public Toggle _mouseRestrictionToggle;

    [Space(10)]
    [Header("Panel Actor Info")]
    [Space(10)]
    public GameObject panelActorInfo;
    public Image actorImage;
    public Image actorHealthBar;
    public TMP_Text actorHealthText;
    /// <summary>
    /// Handle of the coroutine that keeps the info panel's visibility in step with the selected
    /// actor, kept so that ShowActorInfo can stop it when the selection changes.
    /// </summary>
    private Coroutine minionVisibilityCoroutine;
    /// <summary>
    /// Actor shown in the info panel, or null when none; its health, death and destroy events stay
    /// subscribed only while it is held here.
    /// </summary>
    private Actor _actorInfo;

    public GameObject smiteIndicator;
    /// <summary>
    /// How long an ability message stays up; _currentTimeInformationTextOn counts up to it and is
    /// reset to extend a message that is already visible.
    /// </summary>
    private const float INFORMATION_TEXT_SECONDS = 2f;
    private float _currentTimeInformationTextOn;

    private ChampionController _championController;
    [SerializeField] BuffBarUI _buffBar;

    protected override void Awake()
    {
        base.Awake();
        // Autoattack widgets start hidden until InitializeChampionHUD knows the champion's target
        // validation and the user setting.
        InitializeAutoattackStatistics(false);
        smiteIndicator.GetComponentInChildren<TextMeshProUGUI>().fontMaterial.SetFloat("_OutlineWidth",0.6f);
    }

    protected override void Start()
    {
        base.Start();
        panelActorInfo.SetActive(false);
        SetCameraLockText();
        UpdateCameraLockToggle();
        // Subscriptions come before the direct check below, so a champion set before this HUD
        // subscribed is still bound right away.
        CameraController.OnCameraBlockChange += UpdateCameraLockToggle;
        InputManager.OnKeyMapLoaded += UpdateKeyBindingsGraphics;
        MobaTrainingParent.OnPlayerControllerSet += OnPlayerControllerSetHandler;
        if (MobaTrainingParent.GetChampionPlayer() != null)
        {
            SetChampionPlayer();
        }
    }

    private void OnDestroy()
    {
        // These events are static, so unless they are removed here they would keep calling into
        // this component after it is destroyed.
        CameraController.OnCameraBlockChange -= UpdateCameraLockToggle;
        InputManager.OnKeyMapLoaded -= UpdateKeyBindingsGraphics;
        MobaTrainingParent.OnPlayerControllerSet -= OnPlayerControllerSetHandler;
    }

    private void OnPlayerControllerSetHandler(Actor actor)
    {
        SetChampionPlayer();
    }

    void SetCameraLockText()
    {
        _cameraLockText.text = InputManager.GetKeyCodeStringByAction(KeyAction.evtCameraLockToggle);
    }

    public void OnClickCameraLockToggle()
    {
        CameraController.SwitchCameraLock();
        UpdateCameraLockToggle();
    }

    void UpdateCameraLockToggle()
    {
        UserSettings settings = PlayerDB.userData.settings;
        // With WASD movement the toggle shows the dynamic camera setting, otherwise the camera
        // lock setting; SetIsOnWithoutNotify updates it without raising onValueChanged.
        _cameraLockToggle.SetIsOnWithoutNotify(settings.UseWASDMovement ? settings.isWasdCameraDynamic : settings.isCameraLocked);
        // The toggle's background image and the lock image swap: when the toggle is on, the
        // background is hidden and the lock image is shown.
        _cameraLockToggle.targetGraphic.GetComponent<Image>().enabled = !_cameraLockToggle.isOn;
        _cameraLockImage.gameObject.SetActive(_cameraLockToggle.isOn);
    }

    public void SetChampionPlayer()
    {
        // Must be set before InitializeChampionHUD runs, because that method reads this field and
        // returns early when it is unset.
        _championController = MobaTrainingParent.GetChampionPlayer();
        // When there is no champion, the buff bar is bound to null.
        _buffBar.Bind(_championController ? _championController.BuffManager : null);
        _championController.HealthEvent += UpdateHealth;
        _championController.OnActorResolvedStatsChanged += UpdateChampionStats;
        InitializeChampionHUD();

        var controller = _championController.GetComponent<PlayerInputDistributor>();
        if (controller != null)
        {
            var mouseController = controller.MouseInputController;
            if (mouseController != null)
            {
                // Selecting an actor with the mouse opens its info panel through ShowActorInfo.
                mouseController.OnSelectClick += (pos, actor) => ShowActorInfo(actor);
            }
        }

        if(_movementRestrictionPanel != null)
        {
            _movementRestrictionPanel.Initialize();
        }
    }

    void InitializeChampionHUD()
    {
        
        if (!_championController)
        {
            return;
        }
        UpdateChampionStats();
        // The icon is looked up by the key name in the champion's data.
        championImage.sprite = _championIcons.GetSprite(_championController.ChampionDataSo.Keyname);

        // The slider starts full: with a max health of 600 the label reads 600/600 until the first
        // health event arrives.
        healthSlider.maxValue = _championController.GetMaxHealth();
        UpdateHealthSlider((int)healthSlider.maxValue);

        // The attack visualizer is initialized before the deviation visualizer, which is given it.
        _attackVisualizer.Initialize(_championController.AttackHandler);
        _attackStatistics.Initialize(_championController.AttackHandler);
        _deviationVisualizer.Initialize(_championController.AttackDeviation, _attackVisualizer);
        

        // Autoattacks count as allowed unless the player's target validation allows no actor
        // type. The statistics button and panels follow this.
        bool autoattacksAllowed = ActorsTargetValidation.Player.GetActorValidation() != ActorType.None;

        if (_aaStatisticsToggleButton != null)
        {
            _aaStatisticsToggleButton.SetActive(autoattacksAllowed);
        }
        // The widgets show only when autoattacks are allowed and the player has the statistics
        // setting turned on.
        InitializeAutoattackStatistics(autoattacksAllowed && PlayerDB.userData.settings.isAutoAttackStatisticsVisible);

        InitializeChampionAbilities(_championController.GetComponent<SpellCasterManager>());
        // Clears any actor info left from before the champion was bound.
        HideActorInfo();
    }

    private void UpdateChampionStats()
    {
        if (!_championController)
        {
            return;
        }

        damageText.text = _championController.GetAttackDamage().ToString();
        abilityPowerText.text = _championController.GetAbilityPower().ToString();
        armorText.text = _championController.GetArmor().ToString();
        magicResistanceText.text = _championController.GetMagicResistance().ToString();
        // Attack speed keeps two decimals, so 0.7 shows as 0.70; the other stats use default
        // formatting.
        attackSpeedText.text = _championController.GetAttackSpeed().ToString("0.00");
        abilityHasteText.text = _championController.GetAbilityHaste().ToString();
        attackRangeText.text = _championController.GetAttackRange().ToString();
        movementSpeedText.text = _championController.GetSpeed().ToString();
        // Max health can change with stats, so the slider range is refreshed here; the label picks
        // up the new maximum on the next UpdateHealthSlider call.
        healthSlider.maxValue = _championController.GetMaxHealth();

        // Smite damage of 0 or less hides the smite indicator.
        UpdateSmiteSpell(_championController.GetSmiteDamage());

    }

    void InitializeChampionAbilities(SpellCasterManager spellCasterManager)
    {
        // Without an enabled caster, every UI slot is emptied and no cast events are subscribed.
        if (!spellCasterManager || !spellCasterManager.enabled)
        {
            for (int i = 0; i < abilitySlots.Length; i++)
            {
                if (abilitySlots[i] != null)
                {
                    abilitySlots[i].SetCasteable(null);
                }
            }
            return;
        }
        spellCasterManager.OnStartingToCastEvent += SetCasting;
        spellCasterManager.OnFailedToCastCooldown += SpawnCooldownMessage;
        spellCasterManager.OnSpellsSwapped += RefreshSpellSlots;
        // UI slot i shows casting slot i. With four UI slots and three casting slots, the fourth
        // UI slot is set empty; null UI slots are skipped.
        for (var i = 0; i < abilitySlots.Length; i++)
        {
            if(abilitySlots[i] == null)
                continue;

            if (i >= spellCasterManager.castingSlots.Length || spellCasterManager.castingSlots[i] == null)
            {
                abilitySlots[i].SetCasteable(null);
            }
            else
            {
                abilitySlots[i].SetCasteable(spellCasterManager.castingSlots[i].BaseCasteable);
            }
        }
    }

    void RefreshSpellSlots()
    {
        // Runs after a spell swap. It repeats the slot mapping from the caster currently on the
        // champion, then refreshes the key labels for the new contents.
        SpellCasterManager spellCasterManager = _championController.GetComponent<SpellCasterManager>();
        if (!spellCasterManager || !spellCasterManager.enabled)
        {
            for (int i = 0; i < abilitySlots.Length; i++)
            {
                if (abilitySlots[i] != null)
                {
                    abilitySlots[i].SetCasteable(null);
                }
            }
            return;
        }

        for (int i = 0; i < abilitySlots.Length; i++)
        {
            if (abilitySlots[i] == null)
                continue;

            if (i < spellCasterManager.castingSlots.Length && spellCasterManager.castingSlots[i] != null)
            {
                abilitySlots[i].SetCasteable(spellCasterManager.castingSlots[i].BaseCasteable);
            }
            else
            {
                abilitySlots[i].SetCasteable(null);
            }
        }

        UpdateKeyBindingsGraphics();
    }

    public BuffIconUI AddBuff(Sprite icon, string text = null)
    {
        return _buffBar.AddIcon(icon, text);
    }

    public void SetMana(float decimalPercentage)
    {
    }
        
    public void UpdateHealth(int health, float decimalPercentage)
    {
        UpdateHealthSlider(health);
    }

    private void UpdateHealthSlider(int newHealth)
    {
        // The label shows current health over the slider's maximum as whole numbers, for example
        // 450/600.
        healthSliderText.text = $"{newHealth}/{(int)healthSlider.maxValue}";
        healthSlider.value = newHealth;
    }

    public void InitializeAutoattackStatistics(bool state)
    {
        // The three autoattack widgets are always shown or hidden together.
        _attackStatistics.gameObject.SetActive(state);
        _attackVisualizer.gameObject.SetActive(state);
        _deviationVisualizer.gameObject.SetActive(state);
    }

    public void UpdateSmiteSpell(int newAmount)
    {
        if (newAmount > 0)
        {
            smiteIndicator.SetActive(true);
            smiteIndicator.GetComponentInChildren<TextMeshProUGUI>().text = newAmount.ToString();
        }
        else
        {
            smiteIndicator.SetActive(false);
        }
    }

    public void AutoAttackStatisticsVisibleToggle()
    {
        // Flips the saved flag, applies it to the three statistics widgets and saves the settings.
        PlayerDB.userData.settings.isAutoAttackStatisticsVisible = !PlayerDB.userData.settings.isAutoAttackStatisticsVisible;
        InitializeAutoattackStatistics(PlayerDB.userData.settings.isAutoAttackStatisticsVisible);
        PlayerDB.SaveUserSettings();
    }
    

    public override void Resize(Vector3 value)
    {
        // Null entries in the panel list are skipped.
        foreach (RectTransform panel in _panelsList)
        {
            if (panel != null) panel.localScale = value;
        }
    }

    public void ShowActorInfo(Actor actor)
    {

        // A null actor leaves the current panel unchanged.
        if (actor == null)
        {
            return;
        }

        // Selecting the actor already shown does nothing, which keeps its events from being
        // subscribed twice.
        if(_actorInfo != actor)
        {
            // Releases the previous actor: its events, its visibility coroutine and the panel.
            if (_actorInfo)
            {
                UnsuscribeEventsToActor();
                if (minionVisibilityCoroutine != null)
                {
                    StopCoroutine(minionVisibilityCoroutine);
                }


                HideActorInfo();
            }

            // No panel is shown while the champion has no icon, for the player's own champion, or
            // for a dead actor.
            if (championImage.sprite == null || actor == _championController || actor.GetState() == ActorStates.Dead)
            {
                HideActorInfo();
                return;
            }

            _actorInfo = actor;
            actorImage.sprite = actor.ActorDataSo.Icon;
            // The bar uses the enemy outline color for actors tagged Enemies and the ally color
            // for all others.
            actorHealthBar.color = actor.tag == "Enemies" ? Actor.enemyOutlineColor : Actor.allyOutlineColor;


            actorHealthText.text = string.Format("{0} / {1}", actor.GetHealth(), actor.GetMaxHealth());
            // The float casts avoid integer division: 300 of 600 health gives a fill of 0.5.
            actorHealthBar.fillAmount = (float)actor.GetHealth() / (float)actor.GetMaxHealth();

            SuscribeEventsToActor();

            panelActorInfo.SetActive(true);
            // The coroutine loops only while _actorInfo is set, so HideActorInfo clearing it also
            // ends the loop.
            minionVisibilityCoroutine = StartCoroutine(UpdateMinionVisibilityCoroutine());
        }
        
    }

    void SuscribeEventsToActor()
    {
        _actorInfo.HealthEvent += UpdateMinionHealth;
        // Destruction and death both close the panel through HideActorInfo.
        _actorInfo.OnSelfDestroy += HideActorInfo;
        _actorInfo.OnActorDead += HideActorInfo;
    }

    void UnsuscribeEventsToActor()
    {
        _actorInfo.HealthEvent -= UpdateMinionHealth;
        _actorInfo.OnSelfDestroy -= HideActorInfo;
        _actorInfo.OnActorDead -= HideActorInfo;
    }

    public void HideActorInfo()
    {
        // The panel is hidden even when no actor is set; events are released only when one is.
        panelActorInfo.SetActive(false);
        if (_actorInfo == null)
        {
            return;
        }
        UnsuscribeEventsToActor();

        _actorInfo = null;
    }

    IEnumerator UpdateMinionVisibilityCoroutine()
    {
        // Relies on a CanvasGroup being present on the info panel.
        CanvasGroup group = panelActorInfo.GetComponent<CanvasGroup>();

        while (_actorInfo)
        {
            // Each frame, alpha switches between 0 and 1 to follow ForcedInvisibilityHealthBar; an
            // actor without a VisibilityHandler leaves the alpha unchanged.
            if(group.alpha == 0)
            {
                if (_actorInfo.VisibilityHandler != null && !_actorInfo.VisibilityHandler.ForcedInvisibilityHealthBar)
                {
                    group.alpha = 1;
                }
            }else
            {
                if (_actorInfo.VisibilityHandler != null && _actorInfo.VisibilityHandler.ForcedInvisibilityHealthBar)
                {
                    group.alpha = 0;
                }
            }
            yield return null;
        }
    }

    public void UpdateMinionHealth(int health, float decimalPercentage)
    {
        // Max health is read from the selected actor, while the fill uses the fraction passed by
        // the event.
        actorHealthText.text = string.Format("{0} / {1}", health, _actorInfo.GetMaxHealth());
        actorHealthBar.fillAmount = decimalPercentage;
        // At 0 health or below, the panel closes and the actor is released.
        if (health > 0)
        {
            actorHealthBar.fillAmount = decimalPercentage;
        }
        else
        {
            HideActorInfo();
        }
    }

    public void SetCasting(CastingArgs args)
    {
        // Casts with no cast time show no bar.
        if (args.BaseCasteable.GetCastTime() <= 0)
            return;

        castingSlider.gameObject.SetActive(true);
        castingSlider.value = 0;
        StartCoroutine(CastingBarAnimation(args.BaseCasteable.GetCastTime()));
    }
        
    IEnumerator CastingBarAnimation(float castingTime)
    {
        float time = 0;
        while (time < castingTime)
        {
            time += Time.deltaTime;
            // The value is elapsed time over cast time: 0.75 seconds into a 1.5 second cast gives
            // 0.5. The bar hides once the elapsed time reaches the cast time.
            castingSlider.value = Mathf.Lerp(0, 1, time / castingTime);
            yield return null;
        }
        castingSlider.gameObject.SetActive(false);
    }

    public void SpawnNotEnoughManaMessage()
    {
        abilityInformationText.text = "Not enough Mana";
        SetInformationObjectActive();
    }

    public void SpawnCooldownMessage()
    {
        // The text comes from the localization table under this key.
        abilityInformationText.text = LocalizationManager.instance.GetLocalizedValue("CHAMPION.ABILITY_ON_CD");
        SetInformationObjectActive();
    }

    private void SetInformationObjectActive()
    {
        // If a message is already up, resetting the shared timer makes the running coroutine keep
        // it for another full two seconds instead of starting a second coroutine. For example, a
        // new message that arrives 1.5 seconds in stays up until 2 seconds after it arrived.
        if (abilityInformationText.gameObject.activeSelf)
        {
            _currentTimeInformationTextOn = 0;
        }
        else
        {
            StartCoroutine(ActivateInformationObjectCoroutine());
        }
    }

    private IEnumerator ActivateInformationObjectCoroutine()
    {
        abilityInformationText.gameObject.SetActive(true);
        _currentTimeInformationTextOn = 0;
        while (_currentTimeInformationTextOn < INFORMATION_TEXT_SECONDS)
        {
            _currentTimeInformationTextOn += Time.deltaTime;
            yield return null;
        }
        abilityInformationText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called from the base Start, when the key map loads and after spell swaps; it refreshes each
    /// ability slot's key label and the camera lock key.
    /// </summary>
    public override void UpdateKeyBindingsGraphics()
    {
        foreach (CasteableSlotUI ability in abilitySlots)
        {
            if (ability != null)
            {
                ability.SetKeyBindingText();
            }
        }
        SetCameraLockText();

    }

    protected override void SetTime(int seconds)
    {
        // The base call updates the Timer score element; timeText, when assigned, gets the same
        // mm:ss string.
        base.SetTime(seconds);
        if (timeText != null)
        {
            System.TimeSpan timespan = System.TimeSpan.FromSeconds(seconds);
            timeText.text = timespan.ToString(@"mm\:ss");
        }
    }

    public void OnMouseRestrictionToggle()
    {
        // The settings panel shows while the toggle is on.
        _mouseRestrictionSettingsPanel.SetActive(_mouseRestrictionToggle.isOn);
    }

}
