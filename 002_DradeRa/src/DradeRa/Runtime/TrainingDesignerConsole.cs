/*
 * Builds and drives a full-screen UI Toolkit console for editing the Firestore-bound values of a
 * DradeRa brain and its paired survival brain. Awake removes the object unless forceEnable is set
 * or both the editing-config flag and a permission of 99 hold. OnEnable builds the widget tree
 * hidden, and Open and Close toggle it while pausing and resuming the TrainingParent.
 * BuildScopeMap labels each Firestore key Shared, TrainingOnly or SurvivalOnly, and
 * BuildSyntheticSurvivalFields must run after it because it reads those keys to decide which
 * survival-only fields to add.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    [RequireComponent(typeof(UIDocument))]
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        /// <summary>
        /// Bypasses both gates in Awake, the editing flag and the permission check.
        /// </summary>
        [Tooltip("Editor testing only — bypasses the isEditingConfig gate.")]
        public bool forceEnable = false;

        /// <summary>
        /// When set, ResolveBrain uses this ahead of the TrainingParent's brain and the
        /// definition's TRAINING brain.
        /// </summary>
        [Tooltip("Optional: assign a brain directly for testing.")]
        public DradeRa brainOverride;

        /// <summary>
        /// When set, it replaces the definition's SURVIVAL brain, and BuildScopeMap compares the
        /// two brains' bindings directly instead of inferring scopes from loaded data.
        /// </summary>
        [Tooltip("Optional: paired survival brain — needed for scope-aware display and upload.")]
        public DradeRa survivalBrainOverride;

        /// <summary>
        /// Assigned only after both Awake gates pass, so a null value tells OnEnable to skip Build.
        /// </summary>
        private UIDocument     _doc;
        /// <summary>
        /// Full-screen container created by Build; SetVisible does nothing while it is null.
        /// </summary>
        private VisualElement  _root;
        /// <summary>
        /// Floating tooltip panel whose child Label is named "tooltip-text".
        /// </summary>
        private VisualElement  _tooltipEl;

        // Widget refs updated by other methods
        private TextField    _previewTimeField;
        private ScrollView   _moduleScroll;
        private Label        _statusLabel;
        /// <summary>
        /// Shows the selected training key, or a dash when none is chosen.
        /// </summary>
        private Label        _trainingKeyLabel;
        private Label        _versionBadgeLabel;

        /// <summary>
        /// May be null, so every call on it uses the null-conditional operator.
        /// </summary>
        private TrainingParent _trainingParent;
        private DradeRa  _brain;
        private DradeRa  _survivalBrain;
        private bool           _isOpen;
        private bool           _isLoading;

        // ── UI constants ───────────────────────────────────────────────────────────
        private const float EnumPickerWidth     = 220f;
        /// <summary>
        /// Fixed height for the dropdown list of enum pickers.
        /// </summary>
        private const float EnumPickerListHeight = 260f;
        /// <summary>
        /// Snapshot labels matching the History button's description of snapshots taken on Load and
        /// around each Upload.
        /// </summary>
        const string HISTORY_ON_LOAD     = "on-load";
        const string HISTORY_PRE_UPLOAD  = "pre-upload";
        const string HISTORY_POST_UPLOAD = "post-upload";
        const int    HISTORY_RETENTION   = 20;

        // Picker sentinel for "write no init" — distinct from "" (delete).
        const string SKIP_CHOICE = "(skip)";

        const string FIELDS_GROUP = "Fields";
        const string TIMELINE_GROUP = "Timeline";

        // Bulk-apply modes.
        const int BULK_MULTIPLY = 0, BULK_ADD = 1, BULK_SET = 2;

        TrainingDesignerConsole.EditorState _baselineEditorState;

        // Dirty tracking.
        private const float DIRTY_POLL_INTERVAL = 1f;
        private const int MAX_UNDO = 20;

        /// <summary>
        /// Null when no rename is waiting; otherwise it holds a tag and a name together.
        /// </summary>
        private (string tag, string name)? _renameOnBuild;

        private string _baselineState;          // state right after last Load/Upload
        private string _lastDraftState;         // last state we wrote
        private bool  _isDirty;
        private bool  _draftPromptPending;      // a waiting tab-draft prompt is up — don't stack a second one
        private float _nextDirtyPoll;
        private Label _unsavedLabel;
        private Button _undoBtn;

        /// Integer-typed fields are written as a rounded long; all others keep the double.
        /// Rounding is away from zero, not truncation.
        private static object FirestoreNum(double v, bool isInt)
        {
            // Non-integer fields are returned as the boxed double, unchanged.
            if (!isInt) return v;
            // For example 2.5 becomes 3, -2.5 becomes -3 and 2.4 becomes 2, each boxed as a long.
            return (long)Math.Round(v, MidpointRounding.AwayFromZero);
        }

        /// True when the field should be Firestore-written as an integer: the
        /// integral system types, or types whose name marks them as int-based.
        private static bool IsIntType(Type t)
        {
            // A null type counts as non-integer, so FirestoreNum keeps the double.
            if (t == null) return false;
            // Only these four are matched by identity; short falls through to the name test, whose
            // Name "Int16" still passes it, while byte ("Byte") does not.
            if (t == typeof(int) || t == typeof(long) || t == typeof(uint) || t == typeof(ulong)) return true;
            string n = t.Name;
            // The test is case-sensitive and uses the short type name, so any type whose name
            // begins with "Int" counts, as does one merely containing "IntLogaritmic" or
            // "IntProgression".
            return n.StartsWith("Int") || n.Contains("IntLogaritmic") || n.Contains("IntProgression");
        }

        /// Strip the "_SURVIVAL" suffix from the composite key to get the base training key.
        private string BaseTrainingKey =>
            _selectedTrainingKey.EndsWith("_SURVIVAL")
                ? _selectedTrainingKey.Substring(0, _selectedTrainingKey.Length - "_SURVIVAL".Length)
                : _selectedTrainingKey;

        /// Versioned SO collection path for the active version tag.
        private string ActiveSoCollectionPath => $"TrainingsUG_Dev/{_activeVersionTag}/Trainings";

        // ── Lifecycle ──────────────────────────────────────────────────────────────

        void Awake()
        {
            // Destroy is deferred to the end of the frame, so OnEnable can still run; returning
            // before _doc is assigned is what makes OnEnable skip Build.
            if (!forceEnable && !TrainingConfig.isEditingConfig)
            {
                Destroy(gameObject);
                return;
            }

            // A missing userData destroys the object as well; only a permission value of exactly
            // 99 passes.
            if (!forceEnable && (PlayerDB.userData == null || PlayerDB.userData.permission != 99))
            {
                Destroy(gameObject);
                return;
            }

            // Reads the persisted version tag, falling back to a fixed default, and passes it to
            // FirestoreTrainingsCollections so its collection paths use the same tag as
            // ActiveSoCollectionPath.
            _activeVersionTag = PlayerPrefs.GetString("TrainingDesignerConsole_VersionTag", "26.11.2");
            FirestoreTrainingsCollections.RuntimeCollectionVersion = _activeVersionTag;

            // Null when the scene has no TrainingParent, and then Open and Close skip pausing and
            // resuming.
            _trainingParent = FindObjectOfType<TrainingParent>();
            _doc            = GetComponent<UIDocument>();

            // Only a copy gets the raised sorting order, so the shared PanelSettings asset used by
            // other documents keeps its own.
            if (_doc.panelSettings != null)
            {
                var ps = Instantiate(_doc.panelSettings);
                // 9999 places this panel above panels that use lower sorting orders.
                ps.sortingOrder = 9999f;
                _doc.panelSettings = ps;
            }
        }

        void OnEnable()
        {
            if (_doc == null) return;
            // Rebuilds the whole tree on each enable and hides it until Open is called.
            Build();
            SetVisible(false);
        }

        void OnDisable()
        {
            // Closing here resumes training and restores the default cursor, so disabling the
            // object never leaves the game paused.
            if (_isOpen) Close();
        }

        void LateUpdate()
        {
            // Escape only closes an open console, but the undo shortcut and dirty polling run
            // every frame even while it is hidden.
            if (Input.GetKeyDown(KeyCode.Escape) && _isOpen) Close();
            HandleUndoShortcut();
            PollDirtyState();
        }

        // ── Show / Hide ────────────────────────────────────────────────────────────

        public void Open()
        {
            // Brains are resolved before anything else so later steps use the current training's
            // brains, and LoadIfDraftWaiting runs last, after the panel is visible.
            ResolveBrain();
            TryAutoSelectTrainingKey();
            _isOpen = true;
            // Training stays paused for as long as the console is open.
            _trainingParent?.PauseTraining();
            CursorController.instance?.SetCursor(CursorSprite.Windows);
            SetVisible(true);
            LoadIfDraftWaiting();
        }

        public void Close()
        {
            // Mirrors Open in reverse, clearing the flag before the resume and cursor calls.
            _isOpen = false;
            _trainingParent?.ResumeTraining();
            CursorController.instance?.SetDefaultCursor();
            SetVisible(false);
        }

        public void Toggle() { if (_isOpen) Close(); else Open(); }

        void SetVisible(bool visible)
        {
            // Before Build has run there is nothing to show or hide.
            if (_root == null) return;
            _root.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
        }

        void ResolveBrain()
        {
            // The survival brain is resolved before the brainOverride early return, so an explicit
            // training brain still gets its survival pair.
            var def = GetCurrentDefinition();
            _survivalBrain = survivalBrainOverride != null
                ? survivalBrainOverride
                : def?.GetBrain(TaskModes.SURVIVAL);

            // Highest priority: explicit brainOverride
            if (brainOverride != null) { _brain = brainOverride; return; }

            // Prefer the actively running brain; fall back to the training-side brain.
            if (_trainingParent != null) _brain = _trainingParent.Brain;
            // Fall back to the definition's dradera only when the parent has no active
            // brain.
            if (_brain == null && def != null) _brain = def.GetBrain(TaskModes.TRAINING);
        }

        /// <summary>
        /// Returns null if the training data, its title or its DefinitionSO is missing;
        /// ResolveBrain copes with a null definition.
        /// </summary>
        static TrainingDefinitionSO GetCurrentDefinition()
            => TrainingConfig.GetCurrentTrainingData()?.trainingTitle?.DefinitionSO;

        void BuildScopeMap()
        {
            // Cleared first so a reused console never mixes scopes from two trainings.
            _scopeMap.Clear();
            // With no dradera or overrides the map stays empty rather than keeping stale
            // scopes from a previous training.
            if (_brain?.valueOverrides == null) return;

            // With a survival brain, scope comes from comparing both brains' bindings; without
            // one, it comes from where each key's value is found in the loaded data.
            if (_survivalBrain != null)
            {
                // Collects the survival brain's Firestore keys, skipping overrides in other modes
                // or with an empty key.
                var survivalKeys = new System.Collections.Generic.HashSet<string>(
                    System.Linq.Enumerable.Select(
                        System.Linq.Enumerable.Where(_survivalBrain.valueOverrides,
                            o => o.mode == ValueOverride.Mode.Firestore && !string.IsNullOrEmpty(o.firestoreKey)),
                        o => o.firestoreKey));

                // Each Firestore key of the dradera is Shared if the survival brain also
                // binds it, and TrainingOnly otherwise. Overrides with an empty firestoreKey are
                // ignored on both sides.
                foreach (var o in System.Linq.Enumerable.Where(_brain.valueOverrides,
                    o => o.mode == ValueOverride.Mode.Firestore && !string.IsNullOrEmpty(o.firestoreKey)))
                    _scopeMap[o.firestoreKey] = survivalKeys.Contains(o.firestoreKey) ? KeyScope.Shared : KeyScope.TrainingOnly;

                // Snapshot of the keys bound by the dradera, taken before survival-only keys are
                // added. Example: training binds A and B, survival binds B and C, giving A
                // TrainingOnly, B Shared and C SurvivalOnly.
                var trainingKeys = new System.Collections.Generic.HashSet<string>(_scopeMap.Keys);
                foreach (var o in System.Linq.Enumerable.Where(_survivalBrain.valueOverrides,
                    o => o.mode == ValueOverride.Mode.Firestore && !string.IsNullOrEmpty(o.firestoreKey) && !trainingKeys.Contains(o.firestoreKey)))
                    _scopeMap[o.firestoreKey] = KeyScope.SurvivalOnly;
            }
            else
            {
                // Reads the "Training" dictionary from entry 1 of _firestoreData and the
                // "Survival" dictionary from _survivalData; either is null when missing or not a
                // string-keyed dictionary.
                _firestoreData.TryGetValue(1, out var d1);
                var trainingData = d1 != null && d1.TryGetValue("Training", out var t1) ? t1 as System.Collections.Generic.Dictionary<string, object> : null;
                var survivalData = _survivalData.TryGetValue("Survival", out var s1) ? s1 as System.Collections.Generic.Dictionary<string, object> : null;
                // Only keys bound by the dradera are classified here; survival keys it does not
                // bind are added by BuildSyntheticSurvivalFields.
                foreach (var o in System.Linq.Enumerable.Where(_brain.valueOverrides,
                    o => o.mode == ValueOverride.Mode.Firestore && !string.IsNullOrEmpty(o.firestoreKey)))
                {
                    string key = o.firestoreKey;
                    // The training check comes first, so a key with a non-empty value in both
                    // dictionaries is TrainingOnly, and a key found in neither is treated as
                    // Shared.
                    if (trainingData != null && !string.IsNullOrEmpty(FindValueInData(key, trainingData)))
                        _scopeMap[key] = KeyScope.TrainingOnly;
                    else if (survivalData != null && !string.IsNullOrEmpty(FindValueInData(key, survivalData)))
                        _scopeMap[key] = KeyScope.SurvivalOnly;
                    else
                        _scopeMap[key] = KeyScope.Shared;
                }
            }
        }

        void BuildSyntheticSurvivalFields()
        {
            // Cleared first; with no "Survival" entry, or one that is not a dictionary, the list
            // stays empty.
            _syntheticSurvivalFields.Clear();
            if (!_survivalData.TryGetValue("Survival", out var raw)) return;
            if (!(raw is System.Collections.Generic.Dictionary<string, object> survivalInner)) return;

            // Copies the keys BuildScopeMap produced, so it must run after that; adding each new
            // name below also means a field repeated in later sections is taken only from the
            // first.
            var existingKeys = new System.Collections.Generic.HashSet<string>(_scopeMap.Keys);
            foreach (var section in survivalInner)
            {
                string sectionName = section.Key;
                // Sections whose value is not a dictionary of fields are skipped.
                if (!(section.Value is System.Collections.Generic.Dictionary<string, object> fields)) continue;
                foreach (var field in fields)
                {
                    string fieldName = field.Key;
                    // Fields ending in these three suffixes are left out of the synthetic list.
                    if (fieldName.EndsWith("InitialValue") || fieldName.EndsWith("ScalingFactor") || fieldName.EndsWith("ConstantValue")) continue;
                    if (existingKeys.Contains(fieldName)) continue;
                    // Built from raw survival data rather than a brain, so moduleIndex is -1 and
                    // defaultValue is the stored value as text, or empty when it is null.
                    var vo = new ValueOverride
                    {
                        moduleIndex  = -1,
                        fieldName    = fieldName,
                        firestoreKey = fieldName,
                        mode         = ValueOverride.Mode.Firestore,
                        defaultValue = field.Value?.ToString() ?? ""
                    };
                    // Marked SurvivalOnly because neither brain pass placed this key in the map.
                    _scopeMap[fieldName] = KeyScope.SurvivalOnly;
                    _syntheticSurvivalFields.Add((sectionName, vo));
                    existingKeys.Add(fieldName);
                }
            }
        }

        void TryAutoSelectTrainingKey()
        {
            // A key already chosen is kept; only an empty selection is filled from the current
            // training data.
            if (!string.IsNullOrEmpty(_selectedTrainingKey)) return;
            var data = TrainingConfig.GetCurrentTrainingData();
            if (data?.trainingTitle != null) _selectedTrainingKey = data.trainingTitle.trainingKey.ToString();
            // The label is refreshed even when the selection did not change.
            if (_trainingKeyLabel != null)
                _trainingKeyLabel.text = !string.IsNullOrEmpty(_selectedTrainingKey) ? _selectedTrainingKey : "—";
        }

        // ── Build ──────────────────────────────────────────────────────────────────

        void Build()
        {
            var uiRoot = _doc.rootVisualElement;
            // Clearing prevents a second copy of the console each time OnEnable rebuilds it.
            uiRoot.Clear();

            _root = new VisualElement();
            _root.style.position        = Position.Absolute;
            _root.style.top             = 0;
            _root.style.left            = 0;
            _root.style.right           = 0;
            _root.style.bottom          = 0;
            _root.style.flexDirection   = FlexDirection.Column;
            _root.style.backgroundColor = new StyleColor(P.BgBase);
            uiRoot.Add(_root);

            // Tooltip panel — added to _root last so it paints over everything else.
            _tooltipEl = new VisualElement();
            _tooltipEl.style.position          = Position.Absolute;
            _tooltipEl.style.backgroundColor   = new StyleColor(new Color(0.1f, 0.11f, 0.15f));
            _tooltipEl.style.borderTopWidth    = 1; _tooltipEl.style.borderBottomWidth = 1;
            _tooltipEl.style.borderLeftWidth   = 1; _tooltipEl.style.borderRightWidth  = 1;
            _tooltipEl.style.borderTopColor    = new StyleColor(P.BorderStrong);
            _tooltipEl.style.borderBottomColor = new StyleColor(P.BorderStrong);
            _tooltipEl.style.borderLeftColor   = new StyleColor(P.BorderStrong);
            _tooltipEl.style.borderRightColor  = new StyleColor(P.BorderStrong);
            _tooltipEl.style.borderTopLeftRadius     = 4; _tooltipEl.style.borderTopRightRadius    = 4;
            _tooltipEl.style.borderBottomLeftRadius  = 4; _tooltipEl.style.borderBottomRightRadius = 4;
            _tooltipEl.style.paddingLeft       = 8; _tooltipEl.style.paddingRight  = 8;
            _tooltipEl.style.paddingTop        = 6; _tooltipEl.style.paddingBottom = 6;
            _tooltipEl.style.maxWidth          = 280;
            _tooltipEl.style.display           = DisplayStyle.None;
            // Ignoring pointer picks keeps the tooltip from blocking clicks on the widgets beneath
            // it.
            _tooltipEl.pickingMode             = PickingMode.Ignore;

            var tooltipText = new Label { name = "tooltip-text" };
            tooltipText.style.fontSize   = 10;
            tooltipText.style.color      = new StyleColor(P.TextSecondary);
            tooltipText.style.whiteSpace = WhiteSpace.Normal;
            _tooltipEl.Add(tooltipText);

            _root.Add(BuildToolbar());
            _root.Add(BuildInfoBar());
            // Pane index 1, the right panel, is the fixed pane starting 130 pixels wide, and the
            // modules panel takes the remaining width.
            var split = new TwoPaneSplitView(1, 130f, TwoPaneSplitViewOrientation.Horizontal);
            split.style.flexGrow = 1;
            _root.Add(split);

            var modulesPanel = new VisualElement();
            modulesPanel.style.flexDirection   = FlexDirection.Column;
            // A zero minimum width lets the modules panel shrink as the split is dragged.
            modulesPanel.style.minWidth        = 0;
            modulesPanel.style.borderRightWidth = 1;
            modulesPanel.style.borderRightColor = new StyleColor(P.Border);
            split.Add(modulesPanel);

            modulesPanel.Add(BuildSearchBar());

            // _moduleScroll fills the remaining height under the search bar; other methods fill it
            // with module rows.
            _moduleScroll = new ScrollView(ScrollViewMode.Vertical);
            _moduleScroll.style.flexGrow           = 1;
            _moduleScroll.style.paddingTop         = 8;
            _moduleScroll.style.paddingBottom      = 16;
            _moduleScroll.mouseWheelScrollSize     = 200f;
            StyleScrollView(_moduleScroll);
            modulesPanel.Add(_moduleScroll);

            split.Add(BuildRightPanel());

            _root.Add(_tooltipEl);
        }

        VisualElement BuildToolbar()
        {
            var bar = new VisualElement
            {
                style =
                {
                    flexDirection   = FlexDirection.Row,
                    alignItems      = Align.Center,
                    paddingLeft     = 12, paddingRight = 12,
                    paddingTop      = 7,  paddingBottom = 7,
                    backgroundColor = new StyleColor(P.BgToolbar),
                    borderBottomWidth = 1,
                    borderBottomColor = new StyleColor(P.Border)
                }
            };

            // The button passes itself as the anchor, yet ShowTargetPicker places its panel at
            // fixed offsets.
            var targetBtn = ToolbarBtn("Target", P.TextSecondary);
            targetBtn.clicked += () => ShowTargetPicker(targetBtn);
            bar.Add(targetBtn);

            var importBtn = ToolbarBtn("Import…", P.TextSecondary);
            importBtn.tooltip = "Import values from another levelling tag into the editor. Nothing is written until you Upload.";
            importBtn.clicked += ShowImportTagPicker;
            bar.Add(importBtn);

            var historyBtn = ToolbarBtn("History", P.TextSecondary);
            historyBtn.tooltip = "Local snapshots of this training, taken on Load and around each Upload.";
            historyBtn.clicked += ShowHistoryPanel;
            bar.Add(historyBtn);

            // Held in a field so the badge text can later be changed to another version tag.
            _versionBadgeLabel = VersionBadge(_activeVersionTag);
            bar.Add(_versionBadgeLabel);

            bar.Add(BuildUnsavedBadge());

            var spacerL = new VisualElement();
            spacerL.style.flexGrow = 1;
            bar.Add(spacerL);

            bar.Add(BuildUndoButton());

            // ▶ Test
            var testBtn = ToolbarBtn("▶  Test", P.Success);
            testBtn.clicked += ApplyTestRun;
            bar.Add(testBtn);

            // ↑ Upload
            var uploadBtn = new Button(() => ShowUploadPreview()) { text = "↑  Upload" };
            // Its click opens ShowUploadPreview rather than writing anything directly.
            uploadBtn.style.marginRight       = 4;
            uploadBtn.style.paddingLeft       = 14; uploadBtn.style.paddingRight  = 14;
            uploadBtn.style.paddingTop        = 5;  uploadBtn.style.paddingBottom = 5;
            uploadBtn.style.fontSize          = 11;
            uploadBtn.style.color             = new StyleColor(P.TextPrimary);
            uploadBtn.style.backgroundColor   = new StyleColor(P.AccentDim);
            Radius(uploadBtn, 4); NoBorder(uploadBtn);
            bar.Add(uploadBtn);

            // Divider
            var divider = new VisualElement();
            divider.style.width             = 1;
            divider.style.height            = 20;
            divider.style.backgroundColor   = new StyleColor(P.Border);
            divider.style.marginLeft        = 8;
            divider.style.marginRight       = 8;
            bar.Add(divider);

            // ✕ Close
            var closeBtn = new Button(Close) { text = "✕" };
            closeBtn.style.paddingLeft       = 10; closeBtn.style.paddingRight  = 10;
            closeBtn.style.paddingTop        = 5;  closeBtn.style.paddingBottom = 5;
            closeBtn.style.fontSize          = 14;
            closeBtn.style.color             = new StyleColor(P.Danger);
            closeBtn.style.backgroundColor   = new StyleColor(new Color(0.22f, 0.10f, 0.10f));
            Radius(closeBtn, 4); NoBorder(closeBtn);
            bar.Add(closeBtn);

            return bar;
        }

        void ShowTargetPicker(Button anchor)
        {
            // Removing an existing picker first keeps repeated clicks from stacking backdrops.
            _root.Q("target-picker")?.RemoveFromHierarchy();
            var backdrop = new VisualElement { name = "target-picker" };
            backdrop.style.position            = Position.Absolute;
            backdrop.style.top = 0; backdrop.style.left = 0; backdrop.style.right = 0; backdrop.style.bottom = 0;
            backdrop.pickingMode               = PickingMode.Position;
            // Outside-click dismissal is switched on only after 200 ms, so the click that opened
            // the picker cannot close it at once.
            bool dismissEnabled = false;
            backdrop.RegisterCallback<PointerDownEvent>(evt =>
            {
                // Only a click on the backdrop itself closes the picker; clicks that land inside
                // the panel leave it open.
                if (dismissEnabled && evt.target == backdrop) backdrop.RemoveFromHierarchy();
            }, TrickleDown.NoTrickleDown);
            backdrop.schedule.Execute(() => dismissEnabled = true).StartingIn(200);
            _root.Add(backdrop);

            var panel = new VisualElement();
            panel.style.position           = Position.Absolute;
            panel.style.top                = 36;
            panel.style.left               = 8;
            panel.style.width              = 240;
            panel.style.flexDirection      = FlexDirection.Column;
            panel.style.backgroundColor    = new StyleColor(P.BgSurface);
            ApplyBorder(panel, P.BorderStrong);
            Radius(panel, 6);
            panel.style.paddingLeft        = 12; panel.style.paddingRight  = 12;
            panel.style.paddingTop         = 10; panel.style.paddingBottom = 12;
            backdrop.Add(panel);

            var titleRow = new VisualElement();
            titleRow.style.flexDirection = FlexDirection.Row;
            titleRow.style.alignItems    = Align.Center;
            titleRow.style.marginBottom  = 8;
            panel.Add(titleRow);

            var lbl = new Label("TARGET VERSION");
            lbl.style.fontSize = 9; lbl.style.unityFontStyleAndWeight = UnityEngine.FontStyle.Bold;
            lbl.style.color = new StyleColor(P.TextDim); lbl.style.flexGrow = 1;
            titleRow.Add(lbl);

            var curLbl = new Label(_activeVersionTag);
            curLbl.style.fontSize = 10; curLbl.style.color = new StyleColor(P.Accent);
            titleRow.Add(curLbl);

            // Loading indicator — label stays alive so async tag fetch can update it in place.
            var loadingLbl = new Label("Fetching versions…");
            loadingLbl.style.fontSize = 11; loadingLbl.style.color = new StyleColor(P.TextDim);
            loadingLbl.style.marginTop = 4; loadingLbl.style.marginBottom = 4;
            panel.Add(loadingLbl);

            // The version list is filled in afterwards, and the panel, loading label and backdrop
            // are passed in so the result can be shown in place.
            FetchAndPopulateVersionList(panel, loadingLbl, backdrop);
        }

        static async Task<string[]> FetchLevellingTagsAsync()
        {
            // A failed fetch is logged as a warning and yields null instead of throwing, so
            // callers must handle a null array.
            try { return await TrainingTags.FetchDevTags(); }
            catch (Exception e)
            {
                Debug.LogWarning($">>> TrainingDesignerConsole: Failed to fetch version tags — {e.Message}");
                return null;
            }
        }
    }
}
