/*
 * Shows a sliding side panel that lists the brain's modules with user-editable fields, opens a
 * settings panel for the chosen module, and lets the player save or reset those settings.
 * InitializeWithRuntimeModules builds one button per editable module and subscribes to panel
 * edits. After a short real-time delay it sizes the panel and plays a one-time show-then-hide
 * animation. Opening the panel pauses the game and closing it resumes, tracked by _isPausedByHUD.
 * Edits turn the save dot orange. Save writes the filtered overrides into the current training
 * data as JSON and offers a restart. Reset removes overrides and restores default values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using TMPro;
using DradeRa.Modules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DradeRa.Runtime.UI
{
    public class UserCustomSettingsHUD : MonoBehaviour
    {

        [Header("Brain")]
        [Tooltip("The DradeRa whose modules are displayed.")]
        public DradeRa brain;

        [Header("References")]
        [SerializeField] private Transform moduleButtonContainer;
        [SerializeField] private RectTransform sidePanelRect;
        [SerializeField] private Button toggleButton;
        [SerializeField] private UserSettingsPanel modulePanel;
        [SerializeField] private Button saveButton;
        [SerializeField] private Button resetButton;
        [SerializeField] private TMP_Text statusLabel;

        /// <summary>
        /// Target anchored X for the slide when the panel is open; SidePanelSlideRoutine keeps the
        /// current Y and moves only X.
        /// </summary>
        [SerializeField] [Header("Side Panel Slide")]
        [Tooltip("AnchoredPosition X when the side panel is fully visible.")]
        private float sidePanelShownX;

        [Tooltip("AnchoredPosition X when the side panel is hidden (negative = off to the left).")]
        [SerializeField] private float sidePanelHiddenX = -200f;

        /// <summary>
        /// Slide length in seconds of unscaled time, so the slide also plays while the game is
        /// paused.
        /// </summary>
        [SerializeField] private float sidePanelSlideDuration = 0.25f;
        /// <summary>
        /// ResizeSidePanel switches both fit axes between PreferredSize and Unconstrained depending
        /// on how many editable modules exist.
        /// </summary>
        [SerializeField] private ContentSizeFitter contentSizeFitter;

        [Header("Prefabs")]
        [SerializeField] private Button moduleButtonPrefab;

        [Header("Save State Dot")]
        [SerializeField] private Image saveDot;

        [Header("Catalog (optional)")]
        [SerializeField] private RuntimeAssetCatalog catalog;

        [Header("Restart Popup")]
        [SerializeField] private GameObject _restartPopupPrefab;

        // Dot color variables

        private static readonly Color DotClean = new Color(0.53f, 0.53f, 0.53f, 0.8f);
        /// <summary>
        /// Orange means panel edits exist that Save has not committed; grey is clean and green
        /// means saved or loaded from a save state.
        /// </summary>
        private static readonly Color DotDirty = new Color(0.97f, 0.69f, 0.33f, 1f);
        private static readonly Color DotSaved = new Color(0.37f, 0.85f, 0.47f, 1f);

        /// <summary>
        /// Set in Start. When null, every pause and resume path writes Time.timeScale directly
        /// instead.
        /// </summary>
        private TrainingParent _trainingParent;
        /// <summary>
        /// Pairs of module index and module instance. The index is the key used for overrides,
        /// button lookups and display-name overrides.
        /// </summary>
        private List<(int index, TrainingModule module)> _editableModules;
        /// <summary>
        /// Same pairs as _editableModules, indexed for lookup by module index when reopening or
        /// refreshing a panel.
        /// </summary>
        private Dictionary<int, TrainingModule> _editableModulesMap;
        private readonly Dictionary<int, ModuleEnabledSideColor> _moduleButtonSideColors = new();
        private bool _sidePanelVisible;
        private Coroutine _sidePanelCoroutine;
        /// <summary>
        /// -1 means no module settings panel is open. MarkModuleDirty ignores edits while it is
        /// negative.
        /// </summary>
        private int _activeModuleIndex = -1;
        /// <summary>
        /// Set before the reference checks, so the buttons are built at most once per component
        /// even if a reference was missing.
        /// </summary>
        private bool _buttonsBuilt;
        /// <summary>
        /// True only while the side panel itself holds the pause. This keeps PauseGame and
        /// ResumeGame from stacking and lets Update re-apply the pause.
        /// </summary>
        private bool _isPausedByHUD;
        private Coroutine _initialAnimationCoroutine;
        /// <summary>
        /// Once true, the intro show-then-hide never runs again. A manual show or hide sets it as
        /// well.
        /// </summary>
        private bool _initialAnimationConsumed;

        [SerializeField] [Header("Initial Animation")]
        private float initialAnimationDelay = 1.5f;
        /// <summary>
        /// When non-null, BuildModuleButtons scans these instances instead of the brain's own
        /// module list.
        /// </summary>
        private IReadOnlyList<TrainingModule> _runtimeModules;

        /// <summary>
        /// Remembered by HideSidePanel so ShowSidePanel can reopen the module that was open when
        /// the panel was last closed.
        /// </summary>
        private int _lastActiveModuleIndex = -1;

        // -------------------------
        // Private Methods

        private void Start()
        {
            // Returns null if the scene has no TrainingParent, which selects the Time.timeScale
            // fallback everywhere.
            _trainingParent = FindObjectOfType<TrainingParent>();
        }

        /// <summary>
        /// Called from ResizeSidePanel after the first layout pass. It does nothing if the user has
        /// already toggled the panel.
        /// </summary>
        private void InitialAnimation()
        {
            if (_initialAnimationConsumed)
                return;

            _initialAnimationCoroutine = StartCoroutine(InitialAnimationRoutine());
        }

        /// <summary>
        /// Shows the panel for initialAnimationDelay real-time seconds, then slides it away.
        /// _sidePanelVisible is set without pausing, so a Tab press during the delay goes to
        /// HideSidePanel. That call cancels this routine, and ResumeGame returns early because no
        /// pause was taken.
        /// </summary>
        private System.Collections.IEnumerator InitialAnimationRoutine()
        {
            // Snap to fully-shown position so the first frame is clean.
            if (sidePanelRect != null)
            {
                // Forces canvas and layout rebuilds first, so the snapped position applies to the
                // panel's final size rather than a stale one.
                Canvas.ForceUpdateCanvases();
                LayoutRebuilder.ForceRebuildLayoutImmediate(sidePanelRect);
                sidePanelRect.anchoredPosition = new Vector2(sidePanelShownX, sidePanelRect.anchoredPosition.y);
            }

            // Show without touching time scale.
            _sidePanelVisible = true;

            yield return new WaitForSecondsRealtime(initialAnimationDelay);

            _initialAnimationCoroutine = null;
            _initialAnimationConsumed = true;
            // Cleared before the slide starts so the next toggle opens the panel instead of trying
            // to hide it again.
            _sidePanelVisible = false;

            // Hide without resuming game.
            if (_sidePanelCoroutine != null)
                StopCoroutine(_sidePanelCoroutine);

            // Calls the slide routine directly, not HideSidePanel, so no module panel is closed
            // and ResumeGame is not called for a pause that never happened.
            _sidePanelCoroutine = StartCoroutine(SidePanelSlideRoutine(sidePanelHiddenX));
        }

        /// <summary>
        /// Called by both ShowSidePanel and HideSidePanel, so any manual toggle permanently ends
        /// the intro animation.
        /// </summary>
        private void CancelInitialAnimation()
        {
            // Mark consumed so it never runs again even if cancelled.
            _initialAnimationConsumed = true;
            if (_initialAnimationCoroutine == null)
                return;

            StopCoroutine(_initialAnimationCoroutine);
            _initialAnimationCoroutine = null;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                ToggleSidePanel();
                // Clears the EventSystem selection after the keyboard toggle so no UI element
                // keeps focus.
                UnityEngine.EventSystems.EventSystem.current?.SetSelectedGameObject(null);
            }

            // Prevent the training parent from resuming the game while the HUD is open.
            if (_isPausedByHUD && Time.timeScale != 0f)
            {
                if (_trainingParent != null)
                    _trainingParent.PauseTraining();
                else
                    Time.timeScale = 0f;
            }
        }

        /// <summary>
        /// Wires the three buttons and parks the panel off-screen before the first frame, so it
        /// never flashes in the shown position.
        /// </summary>
        private void Awake()
        {
            if (saveButton != null)
                saveButton.onClick.AddListener(Save);

            if (resetButton != null)
                resetButton.onClick.AddListener(Reset);

            if (toggleButton != null)
                toggleButton.onClick.AddListener(ToggleSidePanel);

            // Start with side panel off-screen.
            if (sidePanelRect != null)
                sidePanelRect.anchoredPosition = new Vector2(sidePanelHiddenX, sidePanelRect.anchoredPosition.y);
        }

        /// <summary>
        /// If the game was launched from a custom save state, merges that
        /// state's overrides into the brain and lights the save dot green.
        /// </summary>
        public void ApplyLaunchedSaveState(DradeRa targetBrain)
        {
            // A null brain leaves the HUD unchanged. A missing or empty saved JSON, or a list with
            // no entries, returns before the dot changes.
            if (targetBrain == null)
                return;
            brain = targetBrain;

            var data = TrainingConfig.GetCurrentTrainingData();
            if (data == null || string.IsNullOrEmpty(data.customSaveOverridesJson))
                return;

            var overrides = DradeRaJsonSerializer.DeserializeOverrides(data.customSaveOverridesJson, catalog);
            if (overrides == null || overrides.Count == 0)
                return;

            MergeOverrides(overrides);
            // Loaded state is current — green dot.
            SetDotState(ModuleDotState.Saved);
        }

        /// <summary>
        /// Keys the brain's existing overrides by module index and field name. For example, if the
        /// brain has (2,"speed") and the incoming list has (2,"speed") and (3,"size"), the first
        /// entry's mode, constant, enabled flag and both keys are overwritten, and (3,"size") is
        /// appended. Brain duplicates collapse to the last one in the lookup. Appended entries are
        /// not added to the lookup, so repeated incoming keys that have no existing match are all
        /// appended.
        /// </summary>
        private void MergeOverrides(List<ValueOverride> overrides)
        {
            var existing = new Dictionary<(int m, string f), ValueOverride>(brain.valueOverrides.Count);
            foreach (var ov in brain.valueOverrides)
            {
                existing[(ov.moduleIndex, ov.fieldName)] = ov;
            }
            
            foreach (var ov in overrides)
            {
                if (existing.TryGetValue((ov.moduleIndex, ov.fieldName), out var current))
                {
                    current.mode = ov.mode;
                    current.constantValue = ov.constantValue;
                    current.isEnabled = ov.isEnabled;
                    current.firestoreKey = ov.firestoreKey;
                    current.blackboardKey = ov.blackboardKey;
                }
                else
                {
                    brain.valueOverrides.Add(ov);
                }
            }
        }


        /// <summary>
        /// Initializes the HUD by scanning the supplied brain for user-editable fields.
        /// </summary>
        public void InitializeWithRuntimeModules(DradeRa overrideBrain,
            IReadOnlyList<TrainingModule> runtimeModules)
        {
            // Both arguments are required. With either one null, nothing is built and no handler
            // is attached.
            if (overrideBrain == null || runtimeModules == null)
                return;

            brain = overrideBrain;
            _runtimeModules = runtimeModules;
            BuildModuleButtons();

            if (modulePanel != null)
            {
                // Each edit in the module panel turns the dot orange and refreshes that module's
                // button side colour, because the edit may have changed its enabled flag.
                modulePanel.OnValueChanged += () =>
                {
                    MarkModuleDirty(_activeModuleIndex);
                    if (_activeModuleIndex >= 0 &&
                        _editableModulesMap != null &&
                        _editableModulesMap.TryGetValue(_activeModuleIndex, out var mod))
                        RefreshModuleSideColor(_activeModuleIndex, mod);
                };
            }
        }

        private void BuildModuleButtons()
        {
            if (_buttonsBuilt)
                return;

            _buttonsBuilt = true;

            // Errors return after _buttonsBuilt is already set, so the HUD stays without buttons
            // for the rest of its life.
            if (moduleButtonContainer == null)
            {
                Debug.LogError("[UserSettingsHUD] moduleButtonContainer is not assigned!");
                return;
            }

            if (moduleButtonPrefab == null)
            {
                Debug.LogError("[UserSettingsHUD] moduleButtonPrefab is not assigned!");
                return;
            }

            // Clear existing buttons.
            for (var i = moduleButtonContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(moduleButtonContainer.GetChild(i).gameObject);
            }

            // Prefers the runtime instances passed to InitializeWithRuntimeModules and falls back
            // to scanning the brain asset.
            _editableModules = _runtimeModules != null
                ? UserEditableFieldScanner.GetUserEditableModulesFromRuntime(brain, _runtimeModules)
                : UserEditableFieldScanner.GetUserEditableModules(brain);

            _editableModulesMap = new Dictionary<int, TrainingModule>(_editableModules.Count);
            foreach (var (idx, mod) in _editableModules)
                _editableModulesMap[idx] = mod;

            _activeModuleIndex = -1;

            var totalModules = _runtimeModules != null
                ? _runtimeModules.Count
                : brain.Modules.Count;

            Debug.Log($"[UserSettingsHUD] Found {_editableModules.Count} user-editable modules " +
                      $"in '{brain.name}' (brain has {totalModules} total).");

            if (_editableModules.Count == 0)
            {
                Debug.LogWarning("[UserSettingsHUD] No modules with [UserEditable] fields found.");
            }

            foreach (var (index, module) in _editableModules)
            {
                var displayName = GetModuleDisplayName(index, module);
                // Per-iteration copies captured by the click lambda so each button opens its own
                // module.
                var capturedIndex = index;
                var capturedModule = module;

                var btn = Instantiate(moduleButtonPrefab, moduleButtonContainer);

                var btnText = btn.GetComponentInChildren<TMP_Text>();
                if (btnText != null)
                    btnText.text = displayName;

                // includeInactive is true so a side-colour component on a disabled child is still
                // found. A null result is stored and skipped later by RefreshModuleSideColor.
                _moduleButtonSideColors[index] = btn.GetComponentInChildren<ModuleEnabledSideColor>(true);

                btn.onClick.AddListener(() => OnModuleButtonClicked(capturedIndex, capturedModule, displayName, btn));
            }
            RefreshModuleSideColors();
            if (modulePanel != null)
                modulePanel.ForceHide();

            // Wait briefly so Layout Group's sizing is finished before we resize the side panel.
            // Otherwise the side panel would grow with the unfinished-layout size.
            StartCoroutine(ResizeSidePanel());
        }

        /// <summary>
        /// Syncs every button's side colour with its module's isModuleEnabled; does nothing before
        /// the buttons are built.
        /// </summary>
        private void RefreshModuleSideColors()
        {
            if (_editableModules == null) return;

            foreach (var (index, module) in _editableModules)
                RefreshModuleSideColor(index, module);
        }

        private void RefreshModuleSideColor(int moduleIndex, TrainingModule module)
        {
            if (module == null) return;

            if (_moduleButtonSideColors.TryGetValue(moduleIndex, out var sideColor) && sideColor != null)
                sideColor.SetModuleEnabled(module.isModuleEnabled);
        }

        /// <summary>
        /// Waits 0.2 real-time seconds so the layout group finishes sizing. With more than two
        /// editable modules (for example three), both axes use PreferredSize. With two or fewer,
        /// they stay Unconstrained. The intro animation starts only after this.
        /// </summary>
        private System.Collections.IEnumerator ResizeSidePanel()
        {
            yield return new WaitForSecondsRealtime(0.2f);

            var moduleCount = _editableModules.Count;
            var shouldResize = moduleCount > 2;

            contentSizeFitter.horizontalFit = shouldResize
                ? ContentSizeFitter.FitMode.PreferredSize
                : ContentSizeFitter.FitMode.Unconstrained;

            contentSizeFitter.verticalFit = shouldResize
                ? ContentSizeFitter.FitMode.PreferredSize
                : ContentSizeFitter.FitMode.Unconstrained;

            InitialAnimation();
        }
        
        /// <summary>
        /// Clicking the button of the module already shown closes its panel and clears the active
        /// index. Any other click replaces the panel's content with the clicked module.
        /// </summary>
        private void OnModuleButtonClicked(int moduleIndex, TrainingModule module, string displayName, Button clickedBtn)
        {
            if (modulePanel == null)
                return;

            // Toggle: clicking the same module button closes
            if (_activeModuleIndex == moduleIndex && modulePanel.gameObject.activeSelf)
            {
                modulePanel.HidePanel();
                _activeModuleIndex = -1;
                return;
            }

            _activeModuleIndex = moduleIndex;
            modulePanel.ShowModule(brain, module, moduleIndex, displayName);
        }

        /// <summary>
        /// Keeps only overrides whose key is still user-editable. For example, (1,"speed") is kept
        /// if module 1 has an editable "speed" field, while an override on a non-editable field is
        /// dropped from the saved JSON. The list in the brain itself is left untouched.
        /// </summary>
        private void Save()
        {
            if (brain == null)
                return;

            var userKeys = GetUserEditableKeys();
            var filtered = brain.valueOverrides.FindAll(ov =>
                userKeys.Contains((ov.moduleIndex, ov.fieldName)));

            var data = TrainingConfig.GetCurrentTrainingData();
            // Without current training data nothing is written, yet the dot still turns green and
            // the restart popup still opens.
            if (data != null)
            {
                data.customSaveOverridesJson =
                    DradeRaJsonSerializer.SerializeOverrides(filtered, catalog);

                // If we were launched from an existing save state, pass the
                // updated overrides on to that save state.
                var loadedId = data.customSaveStateId;
                // A non-empty save-state id means the session was launched from a saved state, so
                // the filtered list is also passed to CustomSaveSession under that id.
                if (!string.IsNullOrEmpty(loadedId))
                {
                    CustomSaveSession.MarkDirty(loadedId, filtered, catalog);
                }
            }

            // Save is the explicit "commit" action — mark current tweaks as saved.
            SetDotState(ModuleDotState.Saved);
            SetStatus("Saved.");
            ShowRestartPopup();
        }

        /// <summary>
        /// Pauses independently of _isPausedByHUD. Both callbacks resume and close the popup, and
        /// only the first (restart) also reloads training. If the side panel still holds its pause,
        /// Update re-applies it on a later frame once the time scale is non-zero again.
        /// </summary>
        private void ShowRestartPopup()
        {
            if (_trainingParent != null)
                _trainingParent.PauseTraining();
            else
                Time.timeScale = 0f;

            UnityAction onRestart = () =>
            {
                if (_trainingParent != null)
                    _trainingParent.ResumeTraining();
                else
                    Time.timeScale = 1f;

                PopupsManager.instance.Close();
                TrainingLoader.RestartTraining();
            };

            UnityAction onClose = () =>
            {
                if (_trainingParent != null)
                    _trainingParent.ResumeTraining();
                else
                    Time.timeScale = 1f;

                PopupsManager.instance.Close();
            };

            if (_restartPopupPrefab != null)
            {
                // If the opened popup is not a BuildablePopUp, the cast yields null and no button
                // callbacks are attached.
                var popup = PopupsManager.instance.OpenPopUp(_restartPopupPrefab,
                    new PopUpContentData("POPUP.SETTINGS_RESTART_TRAINING"),
                    new PopUpPriority()) as BuildablePopUp;
                popup?.SetOnClickDefaultButtons(new UnityAction[] { onRestart, onClose });
            }
            else
            {
                PopupsManager.instance.OpenModalPopUp("POPUP.SETTINGS_RESTART_TRAINING",
                    new UnityAction[] { onRestart, onClose });
            }
        }

        /// <summary>
        /// Builds the set of (module index, field path) keys that Save may persist from the
        /// scanner's editable fields. Template selector fields are excluded. For
        /// ICustomSettingsProvider modules, the set also includes any existing brain override whose
        /// name starts with "t.", such as (4,"t.speed").
        /// </summary>
        private HashSet<(int, string)> GetUserEditableKeys()
        {
            var keys = new HashSet<(int, string)>();
            // Falls back to a fresh scan of the brain when Save runs before the buttons were
            // built.
            var modules = _editableModules ?? UserEditableFieldScanner.GetUserEditableModules(brain);
            foreach (var (index, module) in modules)
            {
                var fields = UserEditableFieldScanner.GetUserEditableFields(brain, module, index);
                foreach (var fi in fields)
                {
                    // Skip template selector fields.
                    if (fi.field.GetCustomAttribute<TemplateSelectorAttribute>() != null)
                        continue;
                    keys.Add((index, fi.fieldPath));
                }

                // Also include brain overrides keyed under "t.<path>" for ICustomSettingsProvider modules
                if (module is ICustomSettingsProvider)
                {
                    foreach (var ov in brain.valueOverrides)
                    {
                        if (ov.moduleIndex != index) continue;
                        if (ov.fieldName.StartsWith("t.")) keys.Add((index, ov.fieldName));
                    }
                }
            }
            return keys;
        }


        /// <summary>
        /// Does nothing until the buttons are built, because it only walks _editableModules.
        /// </summary>
        private void Reset()
        {
            if (brain == null || _editableModules == null) return;

            // Pass 1: reset only user-editable fields (one by one).
            foreach (var (moduleIndex, module) in _editableModules)
            {
                var fields = UserEditableFieldScanner.GetUserEditableFields(brain, module, moduleIndex);
                // The live module comes from brain.Modules at the same index. An out-of-range
                // index yields null, so the asset-value copy below is skipped for that module.
                var liveModule = moduleIndex < brain.Modules.Count ? brain.Modules[moduleIndex] : null;

                foreach (var fi in fields)
                {
                    // Every override for this exact field is removed, including duplicates, before
                    // the default is restored.
                    brain.valueOverrides.RemoveAll(ov =>
                        ov.moduleIndex == moduleIndex && ov.fieldName == fi.fieldPath);

                    // isModuleEnabled is a bool field. If player-toggleable, reset to the brain's toggle default.
                    // If not toggleable, fall back to the Brain-asset value.
                    if (fi.fieldPath == "isModuleEnabled" && brain.IsPlayerToggleable(moduleIndex))
                    {
                        module.isModuleEnabled = brain.GetPlayerToggleDefault(moduleIndex);
                        continue;
                    }

                    if (liveModule != null)
                        UserEditableFieldScanner.CopyFieldToRuntime(fi, liveModule);
                }

                // For SpawnerTModule, also reset every child EntityTModule's
                // user-editable fields (children don't appear in brain.Modules).
                if (module is global::DradeRa.Modules.SpawnerTModule spawner)
                {
                    foreach (var child in spawner.ActiveModules)
                    {
                        if (child == null) continue;
                        brain.InjectValues(child, moduleIndex, null, null);
                    }
                }
            }

            // Reset may have changed isModuleEnabled, so the button side colours are refreshed.
            RefreshModuleSideColors();

            // Pass 2: refresh only the currently-open module's UI.
            //
            // Reset is the explicit "discard changes" action — the dot returns to clean.
            SetDotState(ModuleDotState.Clean);
            SetStatus("Reset.");
            
            // Re-shows only the module panel that is open, so its controls display the restored
            // values. Closed modules pick them up on their next ShowModule.
            if (_activeModuleIndex >= 0 && modulePanel != null && modulePanel.gameObject.activeSelf)
            {
                if (_editableModulesMap.TryGetValue(_activeModuleIndex, out var module))
                {
                    modulePanel.ShowModule(brain, module, _activeModuleIndex,
                        GetModuleDisplayName(_activeModuleIndex, module));
                }
            }
        }
        
        /// <summary>
        /// Ignores negative indices, so an edit with no module open does not mark the settings
        /// unsaved.
        /// </summary>
        private void MarkModuleDirty(int moduleIndex)
        {
            if (moduleIndex < 0) return;
            SetDotState(ModuleDotState.Dirty);
            SetStatus("Unsaved changes");
        }

        /// <summary>
        /// Without an assigned dot this is a no-op. Any state other than Dirty or Saved shows grey.
        /// </summary>
        private void SetDotState(ModuleDotState state)
        {
            if (saveDot == null) return;
            saveDot.color = state switch
            {
                ModuleDotState.Dirty => DotDirty,
                ModuleDotState.Saved => DotSaved,
                _ => DotClean
            };
        }

        private enum ModuleDotState { Clean, Dirty, Saved }

        private void SetStatus(string msg)
        {
            if (statusLabel != null)
                statusLabel.text = msg;
        }

        public void ToggleSidePanel()
        {
            if (_sidePanelVisible)
                HideSidePanel();
            else
                ShowSidePanel();
        }

        /// <summary>
        /// Cancels the intro so its pending hide cannot close a panel the user just opened. It then
        /// pauses and reopens the module that was open when the panel was last hidden, if that
        /// module is still editable.
        /// </summary>
        public void ShowSidePanel()
        {
            CancelInitialAnimation();
            _sidePanelVisible = true;
            SlideSidePanelTo(sidePanelShownX);
            PauseGame();

            // Reopen the last active module's panel by default
            if (_lastActiveModuleIndex >= 0 &&
                _editableModulesMap != null &&
                _editableModulesMap.TryGetValue(_lastActiveModuleIndex, out var module) &&
                modulePanel != null)
            {
                _activeModuleIndex = _lastActiveModuleIndex;
                modulePanel.ShowModule(brain, module, _lastActiveModuleIndex,
                    GetModuleDisplayName(_lastActiveModuleIndex, module));
            }
        }

        /// <summary>
        /// Before closing the module panel it stores the active index so the next show can restore
        /// it. The game resumes only if the HUD had paused it.
        /// </summary>
        public void HideSidePanel()
        {
            CancelInitialAnimation();
            _sidePanelVisible = false;
            SlideSidePanelTo(sidePanelHiddenX);

            if (modulePanel != null && modulePanel.gameObject.activeSelf)
            {
                if (_activeModuleIndex >= 0)
                    _lastActiveModuleIndex = _activeModuleIndex;

                modulePanel.HidePanel();
                _activeModuleIndex = -1;
            }

            ResumeGame();
        }

        /// <summary>
        /// Stops any running slide first so two coroutines never fight over the position. The new
        /// slide starts from wherever the panel currently is.
        /// </summary>
        private void SlideSidePanelTo(float targetX)
        {
            if (sidePanelRect == null)
                return;

            if (_sidePanelCoroutine != null)
                StopCoroutine(_sidePanelCoroutine);

            _sidePanelCoroutine = StartCoroutine(SidePanelSlideRoutine(targetX));
        }

        /// <summary>
        /// Advances with unscaled time so the slide runs while paused. With ease-out cubic, halfway
        /// (t=0.5) gives 1-0.5³=0.875, so most of the travel happens early. A zero or negative
        /// duration skips the loop and snaps straight to the end.
        /// </summary>
        private System.Collections.IEnumerator SidePanelSlideRoutine(float targetX)
        {
            var start = sidePanelRect.anchoredPosition;
            var end = new Vector2(targetX, start.y);
            var elapsed = 0f;

            while (elapsed < sidePanelSlideDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                var t = Mathf.Clamp01(elapsed / sidePanelSlideDuration);

                // Ease-out cubic
                t = 1f - (1f - t) * (1f - t) * (1f - t);

                sidePanelRect.anchoredPosition = Vector2.Lerp(start, end, t);
                yield return null;
            }

            // Sets the exact target, since the last interpolated frame may stop short of it.
            sidePanelRect.anchoredPosition = end;
        }

        /// <summary>
        /// The flag makes repeated calls harmless and records that the HUD owns this pause for
        /// ResumeGame and Update.
        /// </summary>
        private void PauseGame()
        {
            if (_isPausedByHUD) return;
            _isPausedByHUD = true;

            if (_trainingParent != null)
                _trainingParent.PauseTraining();
            else
                Time.timeScale = 0f;
        }

        /// <summary>
        /// Resumes only a pause this HUD took, so it never resumes one owned by the restart popup
        /// or by other code.
        /// </summary>
        private void ResumeGame()
        {
            if (!_isPausedByHUD) return;
            _isPausedByHUD = false;

            if (_trainingParent != null)
                _trainingParent.ResumeTraining();
            else
                Time.timeScale = 1f;
        }

        /// <summary>
        /// Static, so names derived from a module type are shared by every HUD instance. Per-brain
        /// overrides are checked before this cache and never stored in it.
        /// </summary>
        private static readonly Dictionary<Type, string> _moduleNameCache = new();

        /// <summary>
        /// A per-brain override wins, then a [UserName] attribute, then the type name with the
        /// "TModule" suffix removed. That name gets a space only where an uppercase letter follows
        /// a lowercase one. For example, "EnemyWaveTModule" becomes "Enemy Wave", while "XPBoost"
        /// stays whole because 'B' follows the uppercase 'P'.
        /// </summary>
        private string GetModuleDisplayName(int moduleIndex, TrainingModule module)
        {
            if (module == null)
                return "Unknown";

            // Per-brain override wins over the script's [UserName] default.
            var perBrain = brain?.GetModuleDisplayNameOverride(moduleIndex);
            if (!string.IsNullOrEmpty(perBrain))
                return perBrain;

            var type = module.GetType();
            if (_moduleNameCache.TryGetValue(type, out var cached))
                return cached;

            var userName = type.GetCustomAttribute<global::DradeRa.Modules.UserNameAttribute>();
            if (userName != null)
            {
                cached = userName.Name;
            }
            else
            {
                var name = type.Name;
                if (name.EndsWith("TModule"))
                    name = name.Substring(0, name.Length - "TModule".Length);

                // Only split lowercase+uppercase boundaries to preserve acronyms
                var sb = new StringBuilder(name.Length + 4);
                for (var i = 0; i < name.Length; i++)
                {
                    if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                        sb.Append(' ');
                    sb.Append(name[i]);
                }
                cached = sb.ToString().Trim();
            }

            _moduleNameCache[type] = cached;
            return cached;
        }
    }
}
