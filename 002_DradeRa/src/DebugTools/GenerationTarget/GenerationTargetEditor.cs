/*
 * Runs a Unity UI Toolkit panel that loads a training's level 10 document, its "infinite" document
 * and a survival document from PlayerDB, wraps them in a GenerationTargetDraft and lets the user
 * edit each value's target, min and max in a grouped, filterable table. Each field edit records an
 * undo step in GenerationTargetUndo and writes the value into the edited, selected and linked
 * rows. RefreshComputed then reruns the draft's validation and its calculation at level 11 and at
 * the target level to fill the preview column, the boundary column and the graph. The _busy flag
 * keeps LoadAsync and UploadAsync from overlapping, and a null _draft disables most actions. Open
 * must be called to supply the keys and show the panel, while OnEnable only builds the UI and
 * hides it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;
using UnityEngine.UIElements;

namespace DebugTools.GenerationTarget
{
    /// <summary>
    /// Edits a training's generation target (the target level and the per-value target, min and max),
    /// validates with the client's calculation, uploads the infinite document and re-resolves.
    /// </summary>
    [RequireComponent(typeof(UIDocument))]
    public class GenerationTargetEditor : MonoBehaviour
    {
        /// <summary>
        /// Gates uploading: while it is false, UploadAsync returns at once, RefreshButtons keeps
        /// the upload button disabled and BuildSummary appends a note naming the Live Firestore
        /// mode.
        /// </summary>
        static bool CanWrite => false;
        /// <summary>
        /// Palette shared by every element the editor builds, so selected, changed and alternating
        /// rows and the status colours stay consistent between the table, the toolbar and the
        /// modals.
        /// </summary>
        static class P
        {
            public static readonly Color BgSurface = new Color(0.11f, 0.12f, 0.15f);
            public static readonly Color BgRow = new Color(0.13f, 0.14f, 0.17f);
            public static readonly Color BgRowAlt = new Color(0.10f, 0.11f, 0.14f);
            /// <summary>
            /// Background for a row whose value differs from what is stored; a selected row shows
            /// BgRowSelected instead, because selection is checked first in UpdateRowViews.
            /// </summary>
            public static readonly Color BgRowChanged = new Color(0.22f, 0.20f, 0.10f);
            /// <summary>
            /// Used for selected rows, for the background of linked group headers and as the hover
            /// colour of group headers.
            /// </summary>
            public static readonly Color BgRowSelected = new Color(0.16f, 0.22f, 0.32f);
            public static readonly Color BgToolbar = new Color(0.06f, 0.06f, 0.08f);
            public static readonly Color BgInput = new Color(0.09f, 0.10f, 0.12f);
            public static readonly Color Accent = new Color(0.30f, 0.58f, 1.00f);
            public static readonly Color AccentDim = new Color(0.18f, 0.38f, 0.72f);
            public static readonly Color Success = new Color(0.24f, 0.78f, 0.48f);
            public static readonly Color Warning = new Color(0.95f, 0.72f, 0.22f);
            public static readonly Color Danger = new Color(0.88f, 0.35f, 0.35f);
            public static readonly Color TextPrimary = new Color(0.90f, 0.92f, 0.96f);
            public static readonly Color TextSecondary = new Color(0.55f, 0.60f, 0.70f);
            public static readonly Color TextDim = new Color(0.46f, 0.50f, 0.58f);
            public static readonly Color Border = new Color(0.20f, 0.22f, 0.28f);
            public static readonly Color BorderStrong = new Color(0.30f, 0.34f, 0.42f);
        }

        /// <summary>
        /// Resources path of the PanelSettings that Open loads when no editor exists in the scene
        /// yet; if the asset is missing, Open logs a warning and returns null.
        /// </summary>
        const string PANEL_SETTINGS_RESOURCE = "Tools/TrainingToolsHubPanel";
        /// <summary>
        /// Only the initial text of the target level field; RefreshAll overwrites it with the
        /// draft's targetLevel once a draft exists.
        /// </summary>
        const int DEFAULT_TARGET_LEVEL = 20;
        /// <summary>
        /// Document id read from the survival training on every load; it is also named in the
        /// status line when that document is missing.
        /// </summary>
        const string SURVIVAL_DOCUMENT_ID = "1";

        /// <summary>
        /// Indexes into RowView.fields and selectors for GetColumn and SetColumn; both helpers
        /// treat any value other than TARGET_COLUMN or MIN_COLUMN as max.
        /// </summary>
        const int TARGET_COLUMN = 0;
        const int MIN_COLUMN = 1;
        const int MAX_COLUMN = 2;

        /// <summary>
        /// Header text and width for each table column, where width 0 marks the flexible path
        /// column (see SizeColumn). BuildRow passes the same widths, in the same order, to its
        /// cells and fields, so the two lists must change together or headers drift off their
        /// columns.
        /// </summary>
        static readonly (string header, float width)[] Columns =
        {
            ("Path", 0f),
            ("Level 10", 70f),
            ("Stored", 70f),
            ("New target", 84f),
            ("Min", 70f),
            ("Max", 70f),
            ("L11 → target", 120f),
            ("Boundary", 150f),
        };
        /// <summary>
        /// Header columns 1 through 5 (Level 10 to Max) are right-aligned like the numbers under
        /// them; the preview and boundary headers stay left-aligned.
        /// </summary>
        const int LAST_NUMERIC_COLUMN = 5;
        /// <summary>
        /// Right padding of numeric labels, and the amount RowField takes off a field's width.
        /// StyleInput gives each field a 10-pixel right margin, so an 84-pixel column holds a
        /// 74-pixel field plus 10, and the field's right edge lines up with right-aligned label
        /// text.
        /// </summary>
        const float NUMERIC_GUTTER = 10f;
        /// <summary>
        /// Width given to the table's vertical scroller by StyleScroller; BuildTableHeader adds it
        /// to its right padding so headers stay over rows that sit beside the always-visible
        /// scroller.
        /// </summary>
        const float SCROLLER_WIDTH = 10f;
        /// <summary>
        /// Left border width of each row. UpdateRowViews colours it Warning for changed rows and
        /// otherwise with the row's own background, so it only shows on changes.
        /// </summary>
        const float CHANGED_MARKER_WIDTH = 3f;

        /// <summary>
        /// Reuses any editor already in the scene, inactive ones included, or creates a GameObject
        /// with a UIDocument using the loaded PanelSettings. The UIDocument is added and configured
        /// before the editor component, so RequireComponent finds it instead of adding a bare one.
        /// Adding the editor to an active object runs Awake and OnEnable at once, so the UI is
        /// built before the keys are stored and OpenPanel runs. The method returns null only when
        /// the PanelSettings asset is missing.
        /// </summary>
        public static GenerationTargetEditor Open(TrainingParent trainingParent, string trainingKey,
            string survivalKey)
        {
            var editor = FindObjectOfType<GenerationTargetEditor>(true);
            if (editor == null)
            {
                var panelSettings = Resources.Load<PanelSettings>(PANEL_SETTINGS_RESOURCE);

                if (panelSettings == null)
                {
                    Debug.LogWarning($">>> GenerationTargetEditor: missing PanelSettings at Resources/{PANEL_SETTINGS_RESOURCE}");
                    return null;
                }

                var go = new GameObject("GenerationTargetEditor");
                var doc = go.AddComponent<UIDocument>();
                doc.panelSettings = panelSettings;
                doc.sortingOrder = 10;
                // By this point Awake has cached the UIDocument and OnEnable has built the hidden
                // UI.
                editor = go.AddComponent<GenerationTargetEditor>();
            }

            // The keys are replaced on every call, even for a reused editor, but the existing
            // draft is kept; OpenPanel only reloads when there is no draft yet.
            editor._trainingParent = trainingParent;
            editor._trainingKey = trainingKey;
            editor._survivalKey = survivalKey;
            editor.OpenPanel();
            return editor;
        }

        /// <summary>
        /// Used by PauseTraining and ResumeTraining and may be null, which the ?. calls tolerate.
        /// </summary>
        TrainingParent _trainingParent;
        /// <summary>
        /// Key of the edited training: level documents, history snapshots, CSV export and import
        /// paths and the resolver cache are all looked up by it.
        /// </summary>
        string _trainingKey;
        /// <summary>
        /// Key of the survival training, whose document SURVIVAL_DOCUMENT_ID feeds the Fill action
        /// through the draft's survival field.
        /// </summary>
        string _survivalKey;
        UIDocument _doc;

        VisualElement _root;
        VisualElement _box;
        VisualElement _tableBody;
        GenerationTargetGraph _graph;
        Label _contextLabel;
        Label _statusLabel;
        TextField _targetLevelField;
        TextField _scaleField;
        TextField _secondsField;
        TextField _filterField;
        TextField _maxLevelField;
        Toggle _changedOnlyToggle;
        Toggle _logOnlyToggle;
        Button _uploadButton;
        Button _validateButton;
        Button _historyButton;
        Button _resetButton;
        Button _revertButton;
        Button _undoButton;
        Button _redoButton;
        Button _reloadButton;
        Button _loadButton;

        /// <summary>
        /// Null until a load succeeds, and set back to null when level 10 is missing; nearly every
        /// action checks it first.
        /// </summary>
        GenerationTargetDraft _draft;
        /// <summary>
        /// Primary row: the anchor for shift-click range selection and the row passed to the graph.
        /// </summary>
        GenerationTargetRow _selectedRow;
        readonly GenerationTargetUndo _undo = new GenerationTargetUndo();
        /// <summary>
        /// Rows that an edit applies to when more than one is selected; RefreshRows trims it to the
        /// rows currently visible.
        /// </summary>
        readonly HashSet<GenerationTargetRow> _selection = new HashSet<GenerationTargetRow>();
        /// <summary>
        /// Paths of linked groups. An edit to a row under one of them is copied to the row with the
        /// same relative path under each other linked group (see LinkedRows).
        /// </summary>
        readonly HashSet<string> _linkedEntries = new HashSet<string>();
        /// <summary>
        /// Frame number of the last handled undo or redo shortcut. LateUpdate and OnKeyDown both
        /// compare against it, so one key press in one frame acts only once.
        /// </summary>
        int _shortcutFrame = -1;
        /// <summary>
        /// Validation or calculation errors of the current draft; while it is non-empty the
        /// previews stay null and upload and confirm are refused.
        /// </summary>
        List<string> _errors = new List<string>();
        /// <summary>
        /// Results of the draft's calculation at level 11 and at the target level; both are null
        /// whenever the draft is missing or invalid.
        /// </summary>
        GeneratedLevelResult _previewFirst;
        GeneratedLevelResult _previewTarget;
        /// <summary>
        /// Set for the whole of LoadAsync or UploadAsync so the two cannot overlap; RefreshButtons
        /// disables the draft actions while it holds.
        /// </summary>
        bool _busy;
        bool _isOpen;
        /// <summary>
        /// Last level the graph plots. Each load resets it to twice the target level, with a
        /// minimum of 12, and the "Plot to L" field caps it at 1000.
        /// </summary>
        int _graphMaxLevel = 40;
        /// <summary>
        /// Cleared on each load so the first RefreshRows afterwards collapses every nested group
        /// once; later renders keep whatever the user expanded.
        /// </summary>
        bool _collapsedInitialized;

        /// <summary>
        /// Rebuilt by RefreshRows in display order; range selection relies on this order, and row
        /// index parity sets the alternating colours.
        /// </summary>
        readonly List<RowView> _rowViews = new List<RowView>();
        readonly List<Group> _groupViews = new List<Group>();
        /// <summary>
        /// Paths of collapsed groups. Paths stay the same across RefreshRows, so collapse state
        /// survives rebuilds and filtering.
        /// </summary>
        readonly HashSet<string> _collapsed = new HashSet<string>();

        void Awake() => _doc = GetComponent<UIDocument>();
        /// <summary>
        /// Build clears the panel's root first, so re-enabling the component rebuilds the UI rather
        /// than stacking a second copy; the panel starts hidden.
        /// </summary>
        void OnEnable() { Build(); SetVisible(false); }
        /// <summary>
        /// Closing on disable resumes the paused training and restores the cursor.
        /// </summary>
        void OnDisable() { if (_isOpen) Close(); }

        void LateUpdate()
        {
            // Keyboard handling is suspended while any modal (an element named "modal") is open,
            // so Escape and undo act only on the table.
            if (!_isOpen || _box.Q("modal") != null)
                return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
                return;
            }
            // Two paths handle the shortcut, guarded so one key press can't undo twice.
            if (_shortcutFrame != Time.frameCount &&
                (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
            {
                // With Shift, Ctrl+Z acts as redo; Ctrl+Y is always redo.
                bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                if (Input.GetKeyDown(KeyCode.Z)) HandleUndoShortcut(shift);
                else if (Input.GetKeyDown(KeyCode.Y)) HandleUndoShortcut(true);
            }
        }

        /// <summary>
        /// Registered on _root with TrickleDown, so it sees Ctrl+Z and Ctrl+Y before a focused text
        /// field does, and stops the event from reaching that field.
        /// </summary>
        void OnKeyDown(KeyDownEvent e)
        {
            // Returns unless Control is held, read from the event or from the keyboard state,
            // together with Z or Y, and no modal is open.
            if ((!e.ctrlKey && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)) ||
                (e.keyCode != KeyCode.Z && e.keyCode != KeyCode.Y) || _box.Q("modal") != null)
                return;
            e.StopImmediatePropagation();
            e.PreventDefault();
            // Skips when LateUpdate already handled a shortcut in this frame.
            if (_shortcutFrame != Time.frameCount)
                HandleUndoShortcut(e.keyCode == KeyCode.Y || e.shiftKey ||
                                   Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));
        }

        void HandleUndoShortcut(bool redo)
        {
            // Stamped before acting, so the other keyboard path sees the shortcut as handled for
            // this frame.
            _shortcutFrame = Time.frameCount;
            if (redo) Redo();
            else Undo();
        }

        /// <summary>
        /// Pauses the training, switches the cursor and shows the panel. The first open loads from
        /// Firestore; later opens only refresh the existing draft, so unsaved edits survive a close
        /// and reopen.
        /// </summary>
        void OpenPanel()
        {
            _isOpen = true;
            _trainingParent?.PauseTraining();
            CursorController.instance?.SetCursor(CursorSprite.Windows);
            // Shows the training key and the current build mode in the header.
            _contextLabel.text = $"{_trainingKey}  ·  {VersionUtilities.GetCurrentBuildMode()} build  ·  TrainingsUG_Live/26.11.2/Trainings";
            SetVisible(true);
            if (_draft == null)
                 _ = LoadAsync();
            else
                RefreshAll();
        }

        /// <summary>
        /// Hides the panel and resumes the training but keeps the draft, selection and undo history
        /// for the next OpenPanel. The default cursor is restored only when no popup is currently
        /// shown.
        /// </summary>
        public void Close()
        {
            _isOpen = false;
            _trainingParent?.ResumeTraining();
            if (PopupsManager.instance == null || PopupsManager.instance.currentPopup == null)
                CursorController.instance?.SetDefaultCursor();
            SetVisible(false);
        }

        async Task LoadAsync()
        {
            // Any second load or upload started while one is running is ignored.
            if (_busy)
                return;
            _busy = true;
            RefreshButtons();
            SetStatus("Loading…", P.TextSecondary);

            try
            {
                // The level 10, infinite and survival documents are requested together and awaited
                // as one.
                var level10Id = 10.ToString();
                var level10Task = PlayerDB.LoadTrainingLevelDocument(_trainingKey, level10Id);
                var infiniteTask = PlayerDB.LoadTrainingLevelDocument(_trainingKey, "infinite");
                var survivalTask = PlayerDB.LoadTrainingLevelDocument(_survivalKey, SURVIVAL_DOCUMENT_ID);
                await Task.WhenAll(level10Task, infiniteTask, survivalTask);

                // Undo history is cleared as soon as the loads return, even when level 10 is
                // missing, because its snapshots belong to the draft being replaced.
                _undo.Clear();
                // Without level 10 there are no rows; the draft becomes null, which empties the
                // table and disables the draft actions.
                if (level10Task.Result == null)
                {
                    _draft = null;
                    SetStatus($"✕  Level {level10Id} not found at {PlayerDB.GetTrainingLevelDocumentPath(_trainingKey, level10Id)}", P.Danger);
                    RefreshAll();
                    return;
                }

                // The infinite result may be null, meaning nothing is stored yet; the survival
                // result is attached separately and may also be null.
                _draft = new GenerationTargetDraft(level10Task.Result, infiniteTask.Result) { survival = survivalTask.Result };
                // Collapse state is re-initialised and links are dropped, since both refer to the
                // group paths of the previous draft.
                _collapsedInitialized = false;
                _linkedEntries.Clear();
                // Selects the first row that has a target, else the first row, else nothing when
                // there are no rows.
                SelectOnly(_draft.rows.FirstOrDefault(r => r.target.HasValue) ?? _draft.rows.FirstOrDefault());

                // No infinite document yet: propose targets from levels 1–9.
                var missingLevels = new List<int>();
                // Levels 1 to 9 are loaded together, and list index level - 1 holds each result.
                // If levels 3 and 7 return null, missingLevels becomes [3, 7] and the status line
                // names them; ApplyBaseTargets receives the list with its nulls and a factor of 2.
                if (infiniteTask.Result == null)
                {
                    var lowerTasks = Enumerable.Range(1, 9)
                        .Select(level => PlayerDB.LoadTrainingLevelDocument(_trainingKey, level.ToString())).ToArray();
                    await Task.WhenAll(lowerTasks);
                    var lower = lowerTasks.Select(t => t.Result).ToList();
                    missingLevels = Enumerable.Range(1, lower.Count).Where(level => lower[level - 1] == null).ToList();
                    _draft.ApplyBaseTargets(lower, 2d);
                }

                // Target level 20 plots to L40; target level 5 plots to L12.
                _graphMaxLevel = Math.Max(_draft.targetLevel * 2, 12);
                _maxLevelField.SetValueWithoutNotify(_graphMaxLevel.ToString());
                RefreshAll();
                // Without an infinite document, the proposal warning replaces any status that
                // RefreshAll set. With one, the success message is shown only when RefreshAll
                // found no errors, so an error list stays visible.
                if (infiniteTask.Result == null)
                    SetStatus($"No infinite document yet — proposed from levels 1–{level10Id} " +
                              $"(up ×2, down ÷2, same stays at level {level10Id}); review and upload" +
                              (missingLevels.Count > 0 ? "  ·  missing levels " + string.Join(", ", missingLevels) : ""), P.Warning);
                else if (_errors.Count == 0)
                    SetStatus($"✓  Loaded level {level10Id} and infinite " +
                              $"(target level {_draft.storedTargetLevel})" +
                              (_draft.survival == null
                                  ? "  ·  no survival document at " + PlayerDB.GetTrainingLevelDocumentPath(_survivalKey, SURVIVAL_DOCUMENT_ID)
                                  : ""),
                        P.Success);
            }
            catch (Exception e)
            {
                // A failure in the first three loads leaves the previous draft and undo history
                // untouched, since both change only after those loads return.
                SetStatus($"✕  Load failed: {e.Message}", P.Danger);
                Debug.LogWarning($">>> GenerationTargetEditor: load failed — {e.Message}");
            }
            finally
            {
                // Always cleared, so a failed load does not leave the panel locked.
                _busy = false;
                RefreshButtons();
            }
        }

        /// <summary>
        /// Clears both previews first, so any early return leaves them null and the preview cells
        /// and graph show nothing stale. Validation runs before calculation, and a
        /// GeneratedLevelConfigException from Calculate becomes the error list. Other exceptions
        /// are not caught here.
        /// </summary>
        void Recalculate()
        {
            _previewFirst = null;
            _previewTarget = null;
            if (_draft == null)
            {
                _errors = new List<string>();
                return;
            }

            _errors = _draft.Validate();
            if (_errors.Count > 0)
                return;
            try
            {
                // Level 11 is the first level after level 10, the first one the calculation
                // produces.
                _previewFirst = _draft.Calculate(11);
                _previewTarget = _draft.Calculate(_draft.targetLevel);
            }
            catch (GeneratedLevelConfigException e)
            {
                _errors = e.errors.ToList();
            }
        }

        async Task UploadAsync()
        {
            // Also refuses while CanWrite is false or the draft has errors.
            if (_busy || _draft == null || !CanWrite || _errors.Count > 0)
                return;
            _busy = true;
            RefreshButtons();
            SetStatus("Uploading…", P.TextSecondary);

            try
            {
                // The document is built before any write, so a failure in BuildDocument leaves
                // Firestore unchanged.
                var document = _draft.BuildDocument();
                var documentPath = PlayerDB.GetTrainingLevelDocumentPath(_trainingKey, "infinite");
                // The stored values are saved to history before the Firestore write; a null path
                // means no snapshot was written, and the status line then omits the history note.
                var snapshotPath = GenerationTargetHistory.Save(_trainingKey, _draft.stored);
                await FirebaseFirestore.DefaultInstance.Document(documentPath).SetAsync(document);

                // Clears the resolver's entry for this training so the next resolve reads the
                // uploaded document.
                TrainingLevelResolver.Invalidate(_trainingKey);
                // Selection is captured by path because the draft is rebuilt with new row objects;
                // afterwards rows are matched back by path, and paths with no match are dropped.
                var selectedPaths = _selection.Select(r => r.path).ToHashSet();
                var primaryPath = _selectedRow?.path;
                // Rebuilding from level 10 and the uploaded document makes what was just written
                // the new stored baseline; the survival document is carried over.
                _draft = new GenerationTargetDraft(_draft.level10, document) { survival = _draft.survival };
                // Undo snapshots refer to the replaced draft, so history starts empty.
                _undo.Clear();
                _selection.Clear();
                _selection.UnionWith(_draft.rows.Where(r => selectedPaths.Contains(r.path)));
                _selectedRow = _draft.rows.FirstOrDefault(r => r.path == primaryPath);
                // The reload button appears only after a successful upload and stays visible
                // afterwards.
                _reloadButton.style.display = DisplayStyle.Flex;
                RefreshAll();
                SetStatus($"✓  Uploaded {documentPath}" + (snapshotPath != null ? "  ·  previous version saved to history" : "") + "  ·  Reload training to play it",
                    P.Success);
            }
            catch (Exception e)
            {
                SetStatus($"✕  Upload failed: {e.Message}", P.Danger);
                Debug.LogWarning($">>> GenerationTargetEditor: upload failed — {e.Message}");
            }
            finally
            {
                _busy = false;
                RefreshButtons();
            }
        }

        #region UI
        /// <summary>
        /// Builds the full-screen dimming root that holds the key handler and a centred box. The
        /// box holds the header, the toolbar, a table area (header row, scrolling body and graph)
        /// and the status bar. Only _tableBody is refilled later, by RefreshRows; everything else
        /// is built once per enable.
        /// </summary>
        void Build()
        {
            var panel = _doc.rootVisualElement;
            // Removes any earlier build so a rebuild on re-enable starts from an empty panel.
            panel.Clear();

            _root = new VisualElement();
            _root.style.position = Position.Absolute;
            _root.style.top = 0;
            _root.style.left = 0;
            _root.style.right = 0;
            _root.style.bottom = 0;
            _root.style.alignItems = Align.Center;
            _root.style.justifyContent = Justify.Center;
            _root.style.backgroundColor = new StyleColor(new Color(0, 0, 0, 0.6f));
            // Position picking makes the dimming overlay itself receive pointer events rather than
            // only its children.
            _root.pickingMode = PickingMode.Position;
            _root.RegisterCallback<KeyDownEvent>(OnKeyDown, TrickleDown.TrickleDown);
            panel.Add(_root);

            _box = new VisualElement();
            _box.style.width = new Length(92f, LengthUnit.Percent);
            _box.style.maxWidth = 1200f;
            _box.style.height = new Length(90f, LengthUnit.Percent);
            _box.style.backgroundColor = new StyleColor(P.BgSurface);
            // Relative positioning makes the box the reference for the absolutely positioned modal
            // backdrops, so a modal covers the box exactly.
            _box.style.position = Position.Relative;
            SetBorder(_box, P.BorderStrong);
            _root.Add(_box);

            _box.Add(BuildHeader());
            _box.Add(BuildToolbar());

            var tableArea = new VisualElement();
            tableArea.style.flexGrow = 1;
            tableArea.style.flexShrink = 1;
            // A minimum height of 0 lets the table area shrink below its content, so the scroll
            // view scrolls instead of pushing the status bar out of the box.
            tableArea.style.minHeight = 0;
            tableArea.style.flexDirection = FlexDirection.Column;
            tableArea.style.paddingLeft = 8f;
            tableArea.style.paddingRight = 8f;
            _box.Add(tableArea);

            tableArea.Add(BuildTableHeader());

            var scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.style.flexGrow = 1;
            scroll.style.flexShrink = 1;
            scroll.style.minHeight = 0;
            scroll.mouseWheelScrollSize = 90f;
            scroll.verticalScrollerVisibility = ScrollerVisibility.AlwaysVisible;
            StyleScroller(scroll);
            tableArea.Add(scroll);

            // RefreshRows clears and refills this content container; the scroll view and its
            // styling persist.
            _tableBody = scroll.contentContainer;

            _graph = new GenerationTargetGraph();
            _graph.style.height = 170f;
            // The graph keeps a fixed 170-pixel height; only the scroll view above it gives up
            // space.
            _graph.style.flexShrink = 0;
            _graph.style.marginTop = 6f;
            _graph.style.backgroundColor = new StyleColor(P.BgRowAlt);
            SetBorder(_graph, P.Border);
            tableArea.Add(_graph);

            _box.Add(BuildStatusBar());
        }

        static void StyleScroller(ScrollView scroll)
        {
            var scroller = scroll.verticalScroller;
            scroller.style.width = SCROLLER_WIDTH;
            // The arrow buttons are hidden so the whole 10-pixel width is track.
            scroller.lowButton.style.display = DisplayStyle.None;
            scroller.highButton.style.display = DisplayStyle.None;

            // The track and dragger are found by their built-in element names, and each is styled
            // only when found.
            var track = scroller.slider.Q("unity-tracker");
            if (track != null)
            {
                track.style.backgroundColor = new StyleColor(P.BgToolbar);
                track.style.borderTopWidth = 0;
                track.style.borderBottomWidth = 0;
                track.style.borderLeftWidth = 0;
                track.style.borderRightWidth = 0;
            }

            var dragger = scroller.slider.Q("unity-dragger");
            if (dragger != null)
            {
                dragger.style.backgroundColor = new StyleColor(P.BorderStrong);
                dragger.style.borderTopWidth = 0;
                dragger.style.borderBottomWidth = 0;
                dragger.style.borderLeftWidth = 0;
                dragger.style.borderRightWidth = 0;
                // Inset 2 pixels with a width of 10 - 4 = 6, the dragger sits centred in the
                // 10-pixel track.
                dragger.style.left = 2f;
                dragger.style.width = SCROLLER_WIDTH - 4f;
                dragger.style.borderTopLeftRadius = 3f;
                dragger.style.borderTopRightRadius = 3f;
                dragger.style.borderBottomLeftRadius = 3f;
                dragger.style.borderBottomRightRadius = 3f;
            }
        }

        VisualElement BuildHeader()
        {
            var row = new VisualElement { style = {
                flexDirection = FlexDirection.Row, alignItems = Align.Center, flexShrink = 0,
                paddingLeft = 12, paddingRight = 12, paddingTop = 8, paddingBottom = 6,
                borderBottomWidth = 1, borderBottomColor = new StyleColor(P.Border),
            } };

            var titles = new VisualElement();
            titles.style.flexGrow = 1;
            var title = new Label("GENERATION TARGET");
            title.style.fontSize = 12;
            title.style.unityFontStyleAndWeight = FontStyle.Bold;
            title.style.color = new StyleColor(P.TextPrimary);
            titles.Add(title);
            // Filled by OpenPanel with the training key and build mode.
            _contextLabel = new Label("");
            _contextLabel.style.fontSize = 10;
            _contextLabel.style.color = new StyleColor(P.TextSecondary);
            titles.Add(_contextLabel);
            row.Add(titles);

            var hint = new Label("Ctrl+Z / Ctrl+Y undo, redo  ·  Ctrl/Shift+click rows to multi-select  ·  Ctrl+click a group to link it  ·  Esc to close");
            hint.style.fontSize = 10;
            hint.style.color = new StyleColor(P.TextDim);
            row.Add(hint);

            return row;
        }

        /// <summary>
        /// Builds two wrapping toolbar rows. The first holds the history, load, CSV, validate,
        /// reload and upload buttons; the second holds the numeric inputs, the filter, the toggles
        /// and the expand and collapse buttons. The buttons that RefreshButtons enables are kept in
        /// fields.
        /// </summary>
        VisualElement BuildToolbar()
        {
            var bar = new VisualElement { style = {
                flexShrink = 0, paddingLeft = 12, paddingRight = 12, paddingTop = 4, paddingBottom = 4,
                backgroundColor = new StyleColor(P.BgToolbar),
            } };

            var row = ToolbarRow(bar);
            var secondRow = ToolbarRow(bar);
            secondRow.style.borderTopWidth = 1;
            secondRow.style.borderTopColor = new StyleColor(P.Border);

            _undoButton = ToolbarButton("Undo", Undo);
            row.Add(_undoButton);
            _redoButton = ToolbarButton("Redo", Redo);
            row.Add(_redoButton);
            _revertButton = ToolbarButton("Revert selected", RevertSelected);
            row.Add(_revertButton);
            // Recorded before resetting, so a reset can itself be undone.
            _resetButton = ToolbarButton("Reset", () =>
            {
                if (_draft == null) return;
                _undo.Record(_draft);
                _draft.ResetToStored();
                RefreshAll();
            });
            row.Add(_resetButton);
            row.Add(ToolbarSeparator());
            _loadButton = ToolbarButton("Load", RequestLoad);
            row.Add(_loadButton);
            _historyButton = ToolbarButton("History", ShowHistory);
            row.Add(_historyButton);
            row.Add(ToolbarSeparator());
            row.Add(ToolbarButton("Export CSV", ExportCsv));
            // Reads the clipboard first, then the input CSV file.
            row.Add(ToolbarButton("Import CSV", ImportCsv));
            row.Add(ToolbarButton("Open folder", () => OpenExternal(GenerationTargetHistory.Folder(_trainingKey))));

            row.Add(ToolbarSpacer());

            // RefreshAll reruns the calculation, then the status line is replaced by either
            // "Valid" or the full error list.
            _validateButton = ToolbarButton("Validate", () =>
            {
                RefreshAll();
                SetStatus(_errors.Count == 0 ? "✓  Valid" : "✕  " + string.Join("\n", _errors),
                    _errors.Count == 0 ? P.Success : P.Danger);
            });
            row.Add(_validateButton);

            // Closing first resumes the training before it is reloaded; the button stays hidden
            // until an upload succeeds.
            _reloadButton = ToolbarButton("Reload training", () =>
            {
                Close();
                TrainingLoader.ReloadTraining();
            });
            _reloadButton.style.display = DisplayStyle.None;
            row.Add(_reloadButton);

            // Opens the confirmation modal; only its Upload button starts UploadAsync.
            _uploadButton = ToolbarButton("↑  Upload", ShowConfirm);
            _uploadButton.style.backgroundColor = new StyleColor(P.AccentDim);
            _uploadButton.style.color = new StyleColor(P.TextPrimary);
            _uploadButton.style.unityFontStyleAndWeight = FontStyle.Bold;
            _uploadButton.style.marginLeft = 12f;
            row.Add(_uploadButton);

            secondRow.Add(ToolbarLabel("Target level"));
            // Every value change goes to OnTargetLevelChanged, which ignores text that does not
            // parse.
            _targetLevelField = NumberField(52f, DEFAULT_TARGET_LEVEL.ToString(), OnTargetLevelChanged);
            secondRow.Add(_targetLevelField);
            secondRow.Add(ToolbarLabel("Plot to L"));
            // Only values above 10 are taken, truncated to an integer and capped at 1000, so
            // "2500" plots to L1000 and "8" is ignored. This setting is not part of the draft and
            // is not undoable.
            _maxLevelField = NumberField(48f, _graphMaxLevel.ToString(), v =>
            {
                if (GenerationTargetDraft.TryParse(v, out var m) && m > 10)
                {
                    _graphMaxLevel = Math.Min((int)m.Value, 1000);
                    RefreshGraph();
                }
            });
            secondRow.Add(_maxLevelField);

            secondRow.Add(ToolbarSeparator());
            secondRow.Add(ToolbarLabel("Scale all ×"));
            // No change callback: the Scale button reads the text when clicked, and it starts at
            // 2.
            _scaleField = NumberField(48f, "2", null);
            secondRow.Add(_scaleField);
            secondRow.Add(ToolbarButton("Scale", () =>
            {
                // TryParse can succeed without a value, so HasValue is checked as well before the
                // factor is used.
                if (_draft == null || !GenerationTargetDraft.TryParse(_scaleField.value, out var factor) || !factor.HasValue) return;
                _undo.Record(_draft);
                _draft.ScaleAll(factor.Value);
                RefreshAll();
            }));

            secondRow.Add(ToolbarLabel("Survival s / cycle"));
            // Read by ApplySurvivalSeconds when Fill is clicked; starts at 500.
            _secondsField = NumberField(48f, "500", null);
            secondRow.Add(_secondsField);
            secondRow.Add(ToolbarButton("Fill", ApplySurvivalSeconds));

            secondRow.Add(ToolbarSpacer());
            secondRow.Add(ToolbarLabel("Filter"));
            _filterField = new TextField();
            StyleInput(_filterField, 130f);
            // The filter and both toggles rebuild the table on every change.
            _filterField.RegisterValueChangedCallback(_ => RefreshRows());
            secondRow.Add(_filterField);

            _changedOnlyToggle = new Toggle("changed only");
            _changedOnlyToggle.style.marginLeft = 4f;
            _changedOnlyToggle.style.marginRight = 12f;
            _changedOnlyToggle.style.fontSize = 10;
            _changedOnlyToggle.style.color = new StyleColor(P.TextSecondary);
            _changedOnlyToggle.RegisterValueChangedCallback(_ => RefreshRows());
            secondRow.Add(_changedOnlyToggle);
            _logOnlyToggle = new Toggle("logarithmic only");
            _logOnlyToggle.style.marginRight = 12f;
            _logOnlyToggle.style.fontSize = 10;
            _logOnlyToggle.style.color = new StyleColor(P.TextSecondary);
            _logOnlyToggle.RegisterValueChangedCallback(_ => RefreshRows());
            secondRow.Add(_logOnlyToggle);

            // Expanding clears all collapse state; collapsing rebuilds it from the full row set.
            secondRow.Add(ToolbarButton("Expand all", () => { _collapsed.Clear(); RefreshRows(); }));
            secondRow.Add(ToolbarButton("Collapse all", () => { CollapseAll(); RefreshRows(); }));

            return bar;
        }

        static VisualElement ToolbarRow(VisualElement bar)
        {
            // Wrap: on narrower panes the buttons continue onto another line instead of clipping,
            // since nothing scrolls horizontally.
            var row = new VisualElement { style = {
                flexDirection = FlexDirection.Row, alignItems = Align.Center,
                flexWrap = Wrap.Wrap, paddingTop = 3f, paddingBottom = 3f,
            } };
            bar.Add(row);
            return row;
        }

        static VisualElement ToolbarSeparator() => new VisualElement { style = {
            width = 1f, height = 16f, marginLeft = 10f, marginRight = 6f, backgroundColor = new StyleColor(P.BorderStrong),
        } };

        static VisualElement ToolbarSpacer() => new VisualElement { style = { flexGrow = 1 } };

        /// <summary>
        /// Builds one bold label per Columns entry. The left padding of 11 is a row's 8 plus its
        /// 3-pixel changed marker, and the right padding of 18 is a row's 8 plus the 10-pixel
        /// scroller beside the rows.
        /// </summary>
        VisualElement BuildTableHeader()
        {
            // Padding matches a row so headers sit over their columns.
            var row = new VisualElement { style = {
                flexDirection = FlexDirection.Row,
                paddingLeft = 11f,
                paddingRight = 8f + SCROLLER_WIDTH,
                paddingTop = 5f, paddingBottom = 5f,
                marginTop = 6f,
                flexShrink = 0,
                backgroundColor = new StyleColor(P.BgToolbar),
            } };
            for (var i = 0; i < Columns.Length; i++)
            {
                var label = new Label(Columns[i].header);
                label.style.fontSize = 10;
                label.style.unityFontStyleAndWeight = FontStyle.Bold;
                label.style.color = new StyleColor(P.TextSecondary);
                SizeColumn(label, Columns[i].width);
                // Index 0 is the path column; 1 to 5 are numeric.
                if (i > 0 && i <= LAST_NUMERIC_COLUMN)
                    AlignNumeric(label);
                row.Add(label);
            }
            return row;
        }

        VisualElement BuildStatusBar()
        {
            var row = new VisualElement { style = {
                flexShrink = 0, paddingLeft = 12, paddingRight = 12, paddingTop = 6, paddingBottom = 6,
                borderTopWidth = 1, borderTopColor = new StyleColor(P.Border),
                backgroundColor = new StyleColor(P.BgToolbar),
            } };
            _statusLabel = new Label("");
            _statusLabel.style.fontSize = 10;
            // Normal white space lets multi-line error lists wrap inside the bar.
            _statusLabel.style.whiteSpace = WhiteSpace.Normal;
            _statusLabel.style.color = new StyleColor(P.TextSecondary);
            row.Add(_statusLabel);
            return row;
        }

        /// <summary>
        /// Recalculate runs first so rows, graph, buttons and status all see the current errors and
        /// previews. The target level field is set without notifying, so the sync does not fire
        /// OnTargetLevelChanged and record an undo step. With no draft the status line is left as
        /// the caller set it.
        /// </summary>
        void RefreshAll()
        {
            Recalculate();
            if (_draft != null)
                _targetLevelField.SetValueWithoutNotify(_draft.targetLevel.ToString());
            RefreshRows();
            RefreshGraph();
            RefreshButtons();
            if (_draft != null && _errors.Count > 0)
                SetStatus("✕  " + string.Join("\n", _errors), P.Danger);
            else if (_draft != null)
                SetStatus(BuildSummary(), _draft.IsChanged ? P.Warning : P.TextSecondary);
        }

        /// <summary>
        /// Joins the parts with " · ": the change count, the selection size when it is above 1, the
        /// linked entries, any boundaries at the target level, and the upload-disabled note. One
        /// change reads "1 change"; three read "3 changes".
        /// </summary>
        string BuildSummary()
        {
            var parts = new List<string> { $"Valid  ·  {_draft.ChangedCount} change{(_draft.ChangedCount == 1 ? "" : "s")}" };
            if (_selection.Count > 1) parts.Add($"{_selection.Count} selected (edits apply to all)");
            if (_linkedEntries.Count > 0)
                parts.Add("linked entries: " + string.Join(", ", _linkedEntries.Select(p => p[(p.LastIndexOf('.') + 1)..])));
            if (_previewTarget != null)
            {
                // Only values that reach a zero floor or a held limit by the target level are
                // listed, using BoundaryText.
                var boundaries = _previewTarget.reports.Where(r => r.zeroFloorLevel.HasValue || r.limitHoldLevel.HasValue)
                    .Select(r => r.path + " " + BoundaryText(r)).ToList();
                if (boundaries.Count > 0) parts.Add("boundaries: " + string.Join(", ", boundaries));
            }

            if (!CanWrite) parts.Add($"upload disabled: {FirestoreTrainingsCollections.FirestoreMode.Live} Firestore mode");
            return string.Join("  ·  ", parts);
        }

        void RefreshButtons()
        {
            // hasDraft is false during a load or upload, which disables every draft action; Load
            // itself is disabled then as well.
            bool hasDraft = _draft != null && !_busy;
            _loadButton.SetEnabled(!_busy);
            // Upload needs a draft, writing allowed, no errors and at least one change.
            _uploadButton.SetEnabled(hasDraft && CanWrite && _errors.Count == 0 && _draft.IsChanged);
            _validateButton.SetEnabled(hasDraft);
            // Reset needs a stored infinite document to return to and some change.
            _resetButton.SetEnabled(hasDraft && _draft.HasStored && _draft.IsChanged);
            // Revert works only on selected rows, so it needs at least one selected row that is
            // changed.
            _revertButton.SetEnabled(hasDraft && _selection.Any(r => r.IsChanged));
            _undoButton.SetEnabled(hasDraft && _undo.CanUndo);
            _redoButton.SetEnabled(hasDraft && _undo.CanRedo);
            _historyButton.SetEnabled(hasDraft);
        }
        #endregion

        #region Logic
        /// <summary>
        /// Ignored without a draft or while busy, and the table refreshes only when a step was
        /// actually undone.
        /// </summary>
        void Undo()
        {
            if (_draft == null || _busy) return;
            BlurFocusedField();
            if (_undo.Undo(_draft))
                RefreshAll();
        }

        void Redo()
        {
            if (_draft == null || _busy) return;
            BlurFocusedField();
            if (_undo.Redo(_draft))
                RefreshAll();
        }

        // Without this, a focused field keeps showing its edited text after undo or redo.
        void BlurFocusedField() => _root.focusController?.focusedElement?.Blur();

        /// <summary>
        /// Only selected rows that differ from what is stored are reverted, and all of them share
        /// one undo step.
        /// </summary>
        void RevertSelected()
        {
            var changed = _selection.Where(r => r.IsChanged).ToList();
            if (_draft == null || changed.Count == 0) return;
            _undo.Record(_draft);
            _draft.Revert(changed);
            RefreshAll();
        }

        /// <summary>
        /// Rejects empty, unparseable or negative seconds. The fill is one undo step, and
        /// ApplySurvivalCycle returns how many values it filled. With 40 rows and 32 filled, the
        /// status reports "8 not in survival". If the fill leaves errors, RefreshAll's error list
        /// stays in the status line instead.
        /// </summary>
        void ApplySurvivalSeconds()
        {
            if (_draft == null || !GenerationTargetDraft.TryParse(_secondsField.value, out var seconds) || !seconds.HasValue || seconds.Value < 0) return;
            _undo.Record(_draft);
            var filled = _draft.ApplySurvivalCycle(seconds.Value);
            RefreshAll();
            if (_errors.Count == 0)
            {
                var missing = _draft.rows.Count - filled;
                SetStatus($"Filled {filled} value{(filled == 1 ? "" : "s")} from survival at {GenerationTargetDraft.Format(seconds)} s / cycle" +
                          (missing > 0 ? $"  ·  {missing} not in survival, left as they were" : "") +
                          (_draft.survival == null ? "  ·  no survival document at " + PlayerDB.GetTrainingLevelDocumentPath(_survivalKey, SURVIVAL_DOCUMENT_ID) : ""),
                    filled > 0 ? P.Warning : P.TextSecondary);
            }
        }

        /// <summary>
        /// Rebuilds the table from scratch: it filters the rows, builds the group tree, renders the
        /// expanded groups, then recolours everything through UpdateRowViews. Field focus inside
        /// the table is lost, which is why edits use RefreshComputed instead.
        /// </summary>
        void RefreshRows()
        {
            _tableBody.Clear();
            _rowViews.Clear();
            _groupViews.Clear();
            if (_draft == null)
                return;

            // Filter matching is a case-insensitive substring test on the full path.
            var filter = _filterField.value?.Trim() ?? "";
            bool changedOnly = _changedOnlyToggle.value;
            bool logOnly = _logOnlyToggle.value;
            var visible = _draft.rows.Where(r =>
                    (!changedOnly || r.IsChanged) && (!logOnly || _draft.IsLogarithmic(r)) &&
                    (filter.Length == 0 || r.path.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToList();
            // Rows hidden by the filter or toggles leave the selection, so a multi-row edit never
            // reaches rows the user cannot see.
            _selection.IntersectWith(visible);

            var root = BuildTree(visible);
            // CollapseAll works on all rows, not just the visible ones, so groups hidden by the
            // filter start collapsed too.
            if (!_collapsedInitialized)
            {
                CollapseAll();
                _collapsedInitialized = true;
            }

            // Any filter or toggle forces every group open and locks the headers so they cannot be
            // collapsed.
            bool forceExpanded = filter.Length > 0 || changedOnly || logOnly;
            RenderGroup(root, forceExpanded);

            // Distinguishes a level 10 with no values from a filter that matches nothing.
            if (visible.Count == 0)
            {
                var empty = new Label(_draft.rows.Count == 0
                    ? "Level 10 has no numeric values"
                    : "No rows match");
                empty.style.fontSize = 10;
                empty.style.color = new StyleColor(P.TextDim);
                empty.style.paddingLeft = 8f;
                empty.style.paddingTop = 8f;
                _tableBody.Add(empty);
            }

            UpdateRowViews();
        }

        Group BuildTree(List<GenerationTargetRow> rows)
        {
            // The root has depth -1, so top-level groups get depth 0 and its own rows render
            // without a group header.
            var root = new Group { path = "", name = "", depth = -1 };
            foreach (var row in rows)
            {
                // Every path segment except the last is a group, so "spin.divider.length" is
                // placed as a row under spin, then divider.
                var parts = row.path.Split('.');
                var node = root;
                for (var i = 0; i < parts.Length - 1; i++)
                {
                    // Children are matched by name among their siblings, so rows sharing a prefix
                    // land in the same group.
                    var child = node.groups.FirstOrDefault(g => g.name == parts[i]);
                    if (child == null)
                    {
                        // A group's path is the dot-joined prefix, such as "spin.divider";
                        // collapse state and links are keyed on it.
                        child = new Group { name = parts[i], path = node.path.Length == 0 ? parts[i] : node.path + "." + parts[i] };
                        node.groups.Add(child);
                    }
                    node = child;
                }
                node.rows.Add(row);
            }
            // Merging runs before depths are assigned, so a merged chain counts as a single level
            // of indentation.
            MergeChains(root);
            AssignDepth(root, -1);
            return root;
        }

        // Collapses single-child chains: spin.divider.length and spin.divider.position become
        // "divider.length" and "divider.position" directly under Spin.
        static void MergeChains(Group group)
        {
            // Only children are merged, never the group passed in, so the root keeps its own
            // children even when it has just one.
            for (var i = 0; i < group.groups.Count; i++)
            {
                var child = group.groups[i];
                // A child with no rows and one subgroup is replaced by a merged group that joins
                // both names and takes the subgroup's path, children and rows. The loop repeats,
                // so x → y → z with rows only in z becomes one group "x.y.z" whose path is z's
                // full path, keeping collapse and link keys as full paths.
                while (child.rows.Count == 0 && child.groups.Count == 1)
                {
                    var grandchild = child.groups[0];
                    var merged = new Group { name = child.name + "." + grandchild.name, path = grandchild.path };
                    merged.groups.AddRange(grandchild.groups);
                    merged.rows.AddRange(grandchild.rows);
                    // The merged group replaces the child at the same index, and the loop checks
                    // it again.
                    group.groups[i] = child = merged;
                }
                // Recurses into the group left after merging, so deeper chains fold too.
                MergeChains(child);
            }
        }

        /// <summary>
        /// Every group created in BuildTree or MergeChains gets its depth here, one more than its
        /// parent's.
        /// </summary>
        static void AssignDepth(Group group, int depth)
        {
            group.depth = depth;
            foreach (var child in group.groups)
                AssignDepth(child, depth + 1);
        }

        /// <summary>
        /// Rebuilds the collapse set from all rows: every group at depth 1 or deeper is collapsed,
        /// while top-level groups stay open.
        /// </summary>
        void CollapseAll()
        {
            _collapsed.Clear();
            if (_draft == null) return;
            foreach (var group in Descendants(BuildTree(_draft.rows)))
                if (group.depth >= 1)
                    _collapsed.Add(group.path);
        }

        /// <summary>
        /// Lazily yields every group below the given one, parents before their children; the group
        /// itself is not included.
        /// </summary>
        static IEnumerable<Group> Descendants(Group group)
        {
            foreach (var child in group.groups)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Renders a group's own rows before its subgroups. Each row's index is the number of rows
        /// rendered so far, which sets its alternating colour and its place in range selection.
        /// Rows of the root show their full path, since they have no header. Headers of collapsed
        /// subgroups are still added, but their contents are not.
        /// </summary>
        void RenderGroup(Group group, bool forceExpanded)
        {
            foreach (var row in group.rows)
            {
                var view = BuildRow(row, _rowViews.Count, group.depth + 1, group.depth >= 0);
                _rowViews.Add(view);
                _tableBody.Add(view.element);
            }
            foreach (var child in group.groups)
            {
                var expanded = forceExpanded || !_collapsed.Contains(child.path);
                _tableBody.Add(BuildGroupHeader(child, expanded, forceExpanded));
                _groupViews.Add(child);
                if (expanded)
                    RenderGroup(child, forceExpanded);
            }
        }

        VisualElement BuildGroupHeader(Group group, bool expanded, bool locked)
        {
            // Indent grows 14 pixels per depth, so a depth 2 header starts 36 pixels in; top-level
            // headers get a small top margin.
            var el = new VisualElement { style = {
                flexDirection = FlexDirection.Row, alignItems = Align.Center,
                paddingLeft = 8 + group.depth * 14f, paddingRight = 8, paddingTop = 4, paddingBottom = 4,
                marginTop = group.depth == 0 ? 4f : 0f,
            } };
            // A linked group's header is highlighted, overriding the usual top-level and nested
            // colours.
            bool linked = _linkedEntries.Contains(group.path);
            var bg = linked ? P.BgRowSelected : group.depth == 0 ? P.BgToolbar : P.BgRowAlt;
            el.style.backgroundColor = new StyleColor(bg);
            el.style.borderLeftWidth = 2f;
            el.style.borderLeftColor = new StyleColor(linked ? P.Accent : group.depth == 0 ? P.AccentDim : P.Border);

            var marker = new Label(expanded ? "▾" : "▸") { style = {
                fontSize = 10, width = 14f, color = new StyleColor(P.TextSecondary),
            } };
            el.Add(marker);
            var name = new Label(group.name);
            name.style.fontSize = 10;
            name.style.unityFontStyleAndWeight = FontStyle.Bold;
            name.style.color = new StyleColor(P.TextPrimary);
            el.Add(name);
            // The count label is created empty; UpdateRowViews fills it and colours it by the
            // number of changed rows.
            group.countLabel = new Label("");
            group.countLabel.style.fontSize = 10;
            group.countLabel.style.marginLeft = 8f;
            group.countLabel.style.color = new StyleColor(P.TextDim);
            el.Add(group.countLabel);

            el.RegisterCallback<ClickEvent>(e =>
            {
                // Ctrl+click links or unlinks the whole group (and anything nested under it).
                if (CtrlHeld(e))
                {
                    // Remove returns false when the path was not linked, which then adds it, so
                    // each Ctrl+click toggles the link.
                    if (!_linkedEntries.Remove(group.path))
                        _linkedEntries.Add(group.path);
                }
                else
                {
                    // While a filter is active every group is forced open and can't be collapsed.
                    if (locked) return;
                    // The same toggle pattern flips the group's collapse state.
                    if (!_collapsed.Remove(group.path))
                        _collapsed.Add(group.path);
                }
                // Rebuilds the rows, then refreshes selection colours, graph, buttons and summary,
                // which now list the linked entries.
                RefreshRows();
                RefreshSelection();
            });
            // Hover uses the selection colour; leaving restores the background worked out when the
            // header was built.
            el.RegisterCallback<MouseEnterEvent>(_ => el.style.backgroundColor = new StyleColor(P.BgRowSelected));
            el.RegisterCallback<MouseLeaveEvent>(_ => el.style.backgroundColor = new StyleColor(bg));
            return el;
        }

        /// <summary>
        /// Command counts as Ctrl, and the keyboard state is checked as well as the event's
        /// modifiers.
        /// </summary>
        static bool CtrlHeld(ClickEvent e) => e.ctrlKey || e.commandKey ||
                                              Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        static bool ShiftHeld(ClickEvent e) => e.shiftKey || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        // The copies linked to a row: the rows with the same relative path under every other linked entry.
        IEnumerable<GenerationTargetRow> LinkedRows(GenerationTargetRow row)
        {
            // The row's own entry is the longest linked path that is a dot-terminated prefix of
            // the row's path, so with nested linked groups the innermost one wins.
            var own = _linkedEntries.Where(p => row.path.StartsWith(p + "."))
                .OrderByDescending(p => p.Length).FirstOrDefault();
            // A row under no linked entry has no copies.
            if (own == null) yield break;
            // The relative path keeps its leading dot. With links "a.left" and "a.right", row
            // "a.left.size" has relative path ".size" and its copy is "a.right.size", if that row
            // exists.
            var relative = row.path[own.Length..];
            foreach (var entry in _linkedEntries)
            {
                if (entry == own) continue;
                var other = _draft.rows.FirstOrDefault(r => r.path == entry + relative);
                if (other != null) yield return other;
            }
        }

        /// <summary>
        /// Recolours and refills every rendered row and group header without rebuilding them, which
        /// keeps focus in the fields.
        /// </summary>
        void UpdateRowViews()
        {
            foreach (var view in _rowViews)
            {
                var row = view.row;
                // Background priority is selected, then changed, then alternating by display
                // index.
                var bg = _selection.Contains(row) ? P.BgRowSelected :
                    row.IsChanged ? P.BgRowChanged :
                    view.index % 2 == 0 ? P.BgRow : P.BgRowAlt;
                view.element.style.backgroundColor = new StyleColor(bg);
                // The left marker is Warning for changed rows and matches the background
                // otherwise, so it is visible only on changes.
                view.element.style.borderLeftColor = new StyleColor(row.IsChanged ? P.Warning : bg);

                // Shows the value at level 11 and at the target level, such as "3 → 12", only
                // while both previews exist; otherwise the cell is empty.
                view.preview.text = _previewFirst != null && _previewTarget != null
                    ? GenerationTargetDraft.Format(GenerationTargetDraft.ValueAt(_previewFirst, row.path)) + " → " +
                      GenerationTargetDraft.Format(GenerationTargetDraft.ValueAt(_previewTarget, row.path))
                    : "";

                var report = _previewTarget?.reports.FirstOrDefault(r => r.path == row.path);
                // A row without a target is shown as constant; otherwise the cell shows the
                // target-level report's boundaries, or nothing when there is no report.
                view.boundary.text = !row.target.HasValue
                    ? "constant"
                    : report == null ? "" : BoundaryText(report);
                // A zero floor is coloured Danger and takes precedence over a held limit, which is
                // coloured Warning.
                view.boundary.style.color = new StyleColor(report != null && report.zeroFloorLevel.HasValue ? P.Danger :
                    report != null && report.limitHoldLevel.HasValue ? P.Warning : P.TextSecondary);
            }

            foreach (var group in _groupViews)
            {
                // AllRows covers nested groups, but the tree holds only the visible rows, so
                // counts follow the filter.
                var all = group.AllRows.ToList();
                var changed = all.Count(r => r.IsChanged);
                group.countLabel.text = $"{all.Count} value{(all.Count == 1 ? "" : "s")}" +
                                        (changed > 0 ? $"  ·  {changed} changed" : "");
                group.countLabel.style.color = new StyleColor(changed > 0 ? P.Warning : P.TextDim);
            }
        }

        /// <summary>
        /// Replaces the selection with the one row, which also becomes the anchor; null clears
        /// both.
        /// </summary>
        void SelectOnly(GenerationTargetRow row)
        {
            _selection.Clear();
            if (row != null) _selection.Add(row);
            _selectedRow = row;
        }

        /// <summary>
        /// Shift-click selects the display range between the anchor and the clicked row, ends
        /// included, so anchor 2 and click 5 select rows 2 to 5 and the anchor stays put. Ctrl
        /// toggles a single row and makes it the anchor; a plain click selects just that row.
        /// </summary>
        void ClickRow(GenerationTargetRow row, bool toggle, bool range)
        {
            if (range && _selectedRow != null)
            {
                // Ctrl+Shift extends the range without dropping what is already selected.
                var from = _rowViews.FindIndex(v => v.row == _selectedRow);
                var to = _rowViews.FindIndex(v => v.row == row);
                // If the anchor is not rendered (for example, filtered out), a shift-click changes
                // nothing.
                if (from >= 0 && to >= 0)
                {
                    if (!toggle) _selection.Clear();
                    for (var i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                        _selection.Add(_rowViews[i].row);
                }
            }
            else if (toggle)
            {
                // The toggled row becomes the anchor even when it was just removed from the
                // selection.
                if (!_selection.Remove(row)) _selection.Add(row);
                _selectedRow = row;
            }
            else
            {
                SelectOnly(row);
            }
            RefreshSelection();
        }

        /// <summary>
        /// Runs when one of the row's fields gains focus, making that row the one the graph shows.
        /// </summary>
        void FocusRow(GenerationTargetRow row)
        {
            // Focusing a selected row's field keeps the selection, so edits apply to all of it.
            if (_selection.Contains(row)) _selectedRow = row;
            else SelectOnly(row);
            RefreshSelection();
        }

        /// <summary>
        /// Updates colours, graph, buttons and summary for a new selection without rebuilding rows.
        /// It also calls EndMerge on the undo history at every selection, focus or group change.
        /// The status line is left alone while errors exist, so the error list stays visible.
        /// </summary>
        void RefreshSelection()
        {
            _undo.EndMerge();
            UpdateRowViews();
            RefreshGraph();
            RefreshButtons();
            if (_draft != null && _errors.Count == 0)
                SetStatus(BuildSummary(), _draft.IsChanged ? P.Warning : P.TextSecondary);
        }

        /// <summary>
        /// Builds one row in Columns order, using the same widths: path, level 10, stored target,
        /// the three editable fields, preview and boundary. The preview and boundary cells start
        /// empty and are filled by UpdateRowViews.
        /// </summary>
        RowView BuildRow(GenerationTargetRow row, int index, int indent, bool grouped)
        {
            var bg = index % 2 == 0 ? P.BgRow : P.BgRowAlt;
            var element = new VisualElement { style = {
                flexDirection = FlexDirection.Row, alignItems = Align.Center,
                paddingLeft = 8 + indent * 14f, paddingRight = 8, paddingTop = 1, paddingBottom = 1,
                borderLeftWidth = CHANGED_MARKER_WIDTH,
            } };
            // Clicks that start inside a text field are left to the field, so selecting text in it
            // does not change the row selection.
            element.RegisterCallback<ClickEvent>(e =>
            {
                // Plain clicks only; let fields keep their own drag-select clicks.
                if (e.target is TextField || (e.target as VisualElement)?.GetFirstAncestorOfType<TextField>() != null)
                    return;
                ClickRow(row, CtrlHeld(e), ShiftHeld(e));
            });

            // Inside a group only the last segment is shown, so "spin.divider.length" reads
            // "length"; the tooltip always holds the full path.
            var pathCell = Cell(grouped ? row.path[(row.path.LastIndexOf('.') + 1)..] : row.path, 0f, P.TextPrimary);
            pathCell.tooltip = row.path;
            element.Add(pathCell);
            element.Add(AlignNumeric(Cell(GenerationTargetDraft.Format(row.level10), 70f, P.TextSecondary)));
            element.Add(AlignNumeric(Cell(GenerationTargetDraft.Format(row.storedTarget), 70f, P.TextSecondary)));

            var view = new RowView { row = row, element = element, index = index };
            view.fields[TARGET_COLUMN] = RowField(row, 84f, TARGET_COLUMN);
            view.fields[MIN_COLUMN] = RowField(row, 70f, MIN_COLUMN);
            view.fields[MAX_COLUMN] = RowField(row, 70f, MAX_COLUMN);
            foreach (var field in view.fields)
                element.Add(field);
            view.preview = Cell("", 120f, P.TextSecondary);
            element.Add(view.preview);
            view.boundary = Cell("", 150f, P.TextSecondary);
            element.Add(view.boundary);

            return view;
        }

        /// <summary>
        /// Any column other than MIN_COLUMN or TARGET_COLUMN reads max, matching SetColumn.
        /// </summary>
        static double? GetColumn(GenerationTargetRow row, int column)
        {
            switch (column)
            {
                case MIN_COLUMN: return row.min;
                case TARGET_COLUMN: return row.target;
                default: return row.max;
            }
        }

        static void SetColumn(GenerationTargetRow row, int column, double? value)
        {
            if (column == TARGET_COLUMN) row.target = value;
            else if (column == MIN_COLUMN) row.min = value;
            else row.max = value;
        }

        /// <summary>
        /// Joins the boundaries present, such as "zero at L15, limit from L30", and returns an
        /// empty string when the report has neither.
        /// </summary>
        static string BoundaryText(GeneratedValueReport report)
        {
            var parts = new List<string>();
            if (report.zeroFloorLevel.HasValue) parts.Add($"zero at L{report.zeroFloorLevel}");
            if (report.limitHoldLevel.HasValue) parts.Add($"limit from L{report.limitHoldLevel}");
            return string.Join(", ", parts);
        }

        /// <summary>
        /// Creates the editable field for one column of a row; its width is the column width minus
        /// the gutter, so an 84-pixel column gets a 74-pixel field.
        /// </summary>
        TextField RowField(GenerationTargetRow row, float width, int column)
        {
            var field = new TextField();
            StyleInput(field, width - NUMERIC_GUTTER);
            field.style.unityTextAlign = TextAnchor.MiddleRight;
            field.SetValueWithoutNotify(GenerationTargetDraft.Format(GetColumn(row, column)));
            field.RegisterValueChangedCallback(e =>
            {
                // A valid value goes into the edited row and, when it is part of a multi-selection,
                // into every selected row as well.
                bool valid = GenerationTargetDraft.TryParse(e.newValue, out var value);
                // Unparseable text turns the border red and stores nothing, so the draft keeps its
                // previous value until the text parses.
                SetBorder(field, valid ? P.Border : P.Danger);
                if (!valid) return;

                // The edited set is this row, plus the whole selection when this row is part of a
                // multi-selection, plus the linked copies of each of those.
                var edited = new HashSet<GenerationTargetRow> { row };
                if (_selection.Count > 1 && _selection.Contains(row))
                    edited.UnionWith(_selection);
                // Copies in linked groups change with the edited rows.
                foreach (var other in edited.ToList())
                    edited.UnionWith(LinkedRows(other));

                // One undo record, keyed by path and column, is taken before any row changes, so
                // the whole multi-row write is undone together.
                _undo.Record(_draft, row.path + ":" + column);
                foreach (var target in edited)
                    SetColumn(target, column, value);
                // Other rendered rows in the set get the same text without notifying, so their own
                // callbacks do not fire and record again; edited rows that are hidden have no
                // field to update.
                foreach (var v in _rowViews.Where(v => v.row != row && edited.Contains(v.row)))
                {
                    v.fields[column].SetValueWithoutNotify(e.newValue);
                    SetBorder(v.fields[column], P.Border);
                }

                // RefreshComputed, not RefreshAll, so the table is not rebuilt and the field being
                // typed in keeps focus.
                RefreshComputed();
            });
            field.RegisterCallback<FocusInEvent>(_ => FocusRow(row));
            return field;
        }

        /// <summary>
        /// Does what RefreshAll does minus rebuilding rows and syncing the target field. It reads
        /// _draft.IsChanged without a null check, so it is only reached from handlers that already
        /// have a draft.
        /// </summary>
        void RefreshComputed()
        {
            Recalculate();
            UpdateRowViews();
            RefreshGraph();
            RefreshButtons();
            if (_errors.Count > 0)
                SetStatus("✕  " + string.Join("\n", _errors), P.Danger);
            else
                SetStatus(BuildSummary(), _draft.IsChanged ? P.Warning : P.TextSecondary);
        }

        void RefreshGraph() => _graph.Show(_draft, _selectedRow, _graphMaxLevel);

        /// <summary>
        /// Text that parses is truncated to an integer, so "25.7" sets level 25; range checks are
        /// left to Validate, and the keyed undo record covers consecutive edits of this field.
        /// </summary>
        void OnTargetLevelChanged(string value)
        {
            if (_draft == null || !GenerationTargetDraft.TryParse(value, out var target) || !target.HasValue) return;

            _undo.Record(_draft, "targetLevel");
            _draft.targetLevel = (int)target.Value;
            RefreshComputed();
        }

        void ExportCsv()
        {
            if (_draft == null) return;
            var csv = _draft.ToCsv();
            // The clipboard is set before the file write, so the CSV stays available even when
            // writing or opening the file fails.
            GUIUtility.systemCopyBuffer = csv;

            try
            {
                var path = GenerationTargetHistory.WriteExport(_trainingKey, csv);
                OpenExternal(path);
                SetStatus($"✓  CSV copied to clipboard and opened from {path}  ·  edit target/min/max, then Import CSV (clipboard or {GenerationTargetHistory.ImportPath(_trainingKey)})", P.Success);
            }
            catch (Exception e)
            {
                SetStatus($"✓  CSV copied to clipboard  ·  file write failed: {e.Message}", P.Warning);
            }
        }

        /// <summary>Opens a folder or file with the OS handler, falling back to a file URL;
        /// logs a warning rather than failing when it can't be opened.</summary>
        static void OpenExternal(string path)
        {
            try
            {
                if (Directory.Exists(path) || File.Exists(path))
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                else
                    Application.OpenURL("file:///" + path.Replace('\\', '/'));
            }
            catch (Exception e)
            {
                Debug.LogWarning($">>> GenerationTargetEditor: could not open {path} — {e.Message}");
            }
        }

        void ImportCsv()
        {
            if (_draft == null) return;
            // Completes the Export CSV round trip: read the clipboard, or the import file when the
            // clipboard holds no CSV, and record the whole import as one undo step.
            var csv = GUIUtility.systemCopyBuffer;
            var from = "clipboard";
            // Clipboard text counts as CSV when it contains the export header or starts with
            // "targetLevel", ignoring case and leading white space; anything else falls back to
            // the import file.
            if (string.IsNullOrEmpty(csv) || (!csv.Contains("path,level10,target,min,max") &&
                                              !csv.TrimStart().StartsWith("targetLevel", StringComparison.OrdinalIgnoreCase)))
            {
                var file = GenerationTargetHistory.ImportPath(_trainingKey);
                // With neither usable clipboard text nor an import file, nothing is recorded in
                // undo and the draft is untouched.
                if (!File.Exists(file))
                {
                    SetStatus($"✕  Nothing to import: copy a CSV (header \"path,level10,target,min,max\") or save it as {file}", P.Danger);
                    return;
                }
                csv = File.ReadAllText(file);
                from = file;
            }
            // The whole import is one undo step, taken before ApplyCsv changes any rows.
            _undo.Record(_draft);
            var rejected = _draft.ApplyCsv(csv);
            RefreshAll();
            // Up to 12 rejected lines are listed, followed by "…" when there are more.
            if (rejected.Count > 0)
            {
                SetStatus($"Imported from {from} with {rejected.Count} problem{(rejected.Count == 1 ? "" : "s")}:\n" + string.Join("\n", rejected.Take(12)) +
                          (rejected.Count > 12 ? "\n…" : ""), P.Warning);
            }
            else if (_errors.Count == 0)
                SetStatus($"✓  Imported from {from}  ·  {_draft.ChangedCount} change{(_draft.ChangedCount == 1 ? "" : "s")}; review and upload", P.Success);
        }

        void ShowConfirm()
        {
            // Refused while the draft has errors.
            if (_draft == null || _errors.Count > 0) return;

            var modal = BuildModal("CONFIRM UPLOAD", out var content, out var footer);
            content.Add(ModalLine(PlayerDB.GetTrainingLevelDocumentPath(_trainingKey, "infinite") ?? "", P.TextSecondary));
            // The modal lists the document path, whether the upload creates the document, and any
            // change of target level.
            if (!_draft.HasStored)
                content.Add(ModalLine("No infinite document exists yet; this creates it.", P.Warning));
            if (_draft.storedTargetLevel != _draft.targetLevel)
                content.Add(ModalLine($"Target level  {(_draft.HasStored ? _draft.storedTargetLevel.ToString() : "—")} → {_draft.targetLevel}", P.Warning));

            // The exact client calculation at the target, the next level (the stretch from level 10) and a middle level.
            var middle = (10 + _draft.targetLevel) / 2;
            // Integer division picks the middle level and Distinct drops repeats: target 20 gives
            // L11, L15 and L20, while target 12 gives middle 11 and so only L11 and L12.
            var levels = new[] { 11, middle, _draft.targetLevel }.Distinct().ToArray();
            var newResults = levels.Select(l => _draft.Calculate(l)).ToArray();
            // A stored configuration that fails to calculate gives null for that level, and the
            // row then falls back to its stored target or level 10 value.
            var oldResults = levels.Select(l =>
            {
                try { return _draft.CalculateStored(l); }
                catch (GeneratedLevelConfigException) { return null; }
            }).ToArray();

            content.Add(ModalLine("Path: stored → new target  ·  values at L" + string.Join(", L", levels), P.TextDim));
            // Lists changed rows and, when the target level itself changes, every row with a
            // target, since all of their curves move.
            foreach (var row in _draft.rows.Where(r => r.IsChanged ||
                          (_draft.storedTargetLevel != _draft.targetLevel && r.target.HasValue)))
            {
                var optional = "";
                if (row.storedMin != row.min) optional += $"  min {GenerationTargetDraft.Format(row.storedMin)} → {GenerationTargetDraft.Format(row.min)}";
                if (row.storedMax != row.max) optional += $"  max {GenerationTargetDraft.Format(row.storedMax)} → {GenerationTargetDraft.Format(row.max)}";

                // For each previewed level, shows the stored value, or its fallback, against the
                // new value.
                var path = string.Join("   ", levels.Select((l, i) =>
                    $"L{l}: {GenerationTargetDraft.Format(GenerationTargetDraft.ValueAt(oldResults[i], row.path) ?? row.storedTarget ?? row.level10)} → " +
                    GenerationTargetDraft.Format(GenerationTargetDraft.ValueAt(newResults[i], row.path))));

                // Boundaries come from the last result, which is the target level because it ends
                // the levels array.
                var report = newResults[^1].reports.FirstOrDefault(r => r.path == row.path);
                var boundary = report != null ? BoundaryText(report) : "";
                content.Add(ModalLine($"{row.path}:  {GenerationTargetDraft.Format(row.storedTarget)} → {GenerationTargetDraft.Format(row.target)}{optional}",
                    P.TextPrimary));
                // The detail line is coloured Danger when the boundary text contains a zero floor.
                content.Add(ModalLine("      " + path + (boundary.Length > 0 ? "   [" + boundary + "]" : ""),
                    boundary.Contains("zero") ? P.Danger : P.TextSecondary));
            }

            footer.Add(ModalButton("Cancel", () => modal.RemoveFromHierarchy(), false));
            // The modal closes first, and UploadAsync runs without being awaited; its own try
            // block reports any failure in the status line.
            footer.Add(ModalButton("↑  Upload", () => { modal.RemoveFromHierarchy(); _ = UploadAsync(); }, true));
        }

        /// <summary>
        /// Loads straight away when there is nothing unsaved; otherwise asks first, since loading
        /// replaces the draft and clears undo history.
        /// </summary>
        void RequestLoad()
        {
            if (_draft == null || !_draft.IsChanged)
            {
                _ = LoadAsync();
                return;
            }

            var modal = BuildModal("DISCARD CHANGES?", out var content, out var footer);
            content.Add(ModalLine($"Discard {_draft.ChangedCount} unsaved change{(_draft.ChangedCount == 1 ? "" : "s")} and reload " +
                                  "from Firestore? Undo history is cleared too.", P.Warning));
            footer.Add(ModalButton("Cancel", () => modal.RemoveFromHierarchy(), false));
            footer.Add(ModalButton("Discard and load", () => { modal.RemoveFromHierarchy(); _ = LoadAsync(); }, true));
        }

        /// <summary>
        /// Lists the history snapshots for this training, newest handling left to
        /// GenerationTargetHistory. Restoring reads the snapshot first and only then records undo
        /// and applies it, so a failed read leaves the draft and history unchanged and keeps the
        /// modal open with the error in the status line. A restore fills the table only; uploading
        /// is a separate step.
        /// </summary>
        void ShowHistory()
        {
            if (_draft == null) return;
            var modal = BuildModal("HISTORY", out var content, out var footer);
            var snapshots = GenerationTargetHistory.List(_trainingKey);
            if (snapshots.Count == 0)
                content.Add(ModalLine("No snapshots yet. One is saved before each upload.", P.TextDim));

            foreach (var entry in snapshots)
            {
                var row = new VisualElement();
                row.style.flexDirection = FlexDirection.Row;
                row.style.alignItems = Align.Center;
                row.style.marginBottom = 4f;
                var label = new Label(entry.Label);
                label.style.fontSize = 11;
                label.style.color = new StyleColor(P.TextPrimary);
                label.style.flexGrow = 1;
                row.Add(label);
                row.Add(ModalButton("Restore into table", () =>
                {
                    try
                    {
                        var snapshot = GenerationTargetHistory.Load(entry);
                        _undo.Record(_draft);
                        var ignored = _draft.ApplySnapshot(snapshot);
                        modal.RemoveFromHierarchy();
                        RefreshAll();
                        SetStatus($"Snapshot {entry.Label} loaded into the table; review and upload" +
                                  (ignored.Count > 0 ? "  ·  ignored (not in level 10): " + string.Join(", ", ignored) : ""), P.Warning);
                    }
                    catch (Exception e) { SetStatus($"✕  Could not read snapshot: {e.Message}", P.Danger); }
                }, false));
                content.Add(row);
            }

            footer.Add(ModalButton("Close", () => modal.RemoveFromHierarchy(), false));
        }

        /// <summary>
        /// Removes any open modal, so at most one exists, then adds a backdrop named "modal"; the
        /// keyboard handlers look for that name to suspend shortcuts. The backdrop covers the
        /// relatively positioned box, and callers close the modal by removing the returned
        /// backdrop.
        /// </summary>
        VisualElement BuildModal(string title, out VisualElement content, out VisualElement footer)
        {
            _box.Q("modal")?.RemoveFromHierarchy();
            var backdrop = new VisualElement { name = "modal" };
            backdrop.style.position = Position.Absolute;
            backdrop.style.top = 0;
            backdrop.style.left = 0;
            backdrop.style.right = 0;
            backdrop.style.bottom = 0;
            backdrop.style.backgroundColor = new StyleColor(new Color(0, 0, 0, 0.72f));
            backdrop.style.alignItems = Align.Center;
            backdrop.style.justifyContent = Justify.Center;
            backdrop.pickingMode = PickingMode.Position;
            _box.Add(backdrop);

            var panel = new VisualElement();
            panel.style.width = new Length(80f, LengthUnit.Percent);
            panel.style.maxHeight = new Length(85f, LengthUnit.Percent);
            panel.style.backgroundColor = new StyleColor(P.BgSurface);
            SetBorder(panel, P.BorderStrong);
            backdrop.Add(panel);

            var titleLabel = new Label(title);
            titleLabel.style.fontSize = 12;
            titleLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
            titleLabel.style.color = new StyleColor(P.TextPrimary);
            titleLabel.style.paddingLeft = 16;
            titleLabel.style.paddingTop = 10;
            titleLabel.style.paddingBottom = 8;
            titleLabel.style.borderBottomWidth = 1;
            titleLabel.style.borderBottomColor = new StyleColor(P.Border);
            panel.Add(titleLabel);

            var scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.style.flexGrow = 1;
            scroll.style.paddingLeft = 16;
            scroll.style.paddingRight = 16;
            scroll.style.paddingTop = 8;
            scroll.style.paddingBottom = 8;
            panel.Add(scroll);
            // Callers fill the scrollable content and the footer through the out parameters.
            content = scroll.contentContainer;

            footer = new VisualElement();
            footer.style.flexDirection = FlexDirection.Row;
            footer.style.justifyContent = Justify.FlexEnd;
            footer.style.paddingLeft = 16;
            footer.style.paddingRight = 16;
            footer.style.paddingTop = 8;
            footer.style.paddingBottom = 8;
            footer.style.borderTopWidth = 1;
            footer.style.borderTopColor = new StyleColor(P.Border);
            footer.style.backgroundColor = new StyleColor(P.BgToolbar);
            panel.Add(footer);

            return backdrop;
        }

        static Label ModalLine(string text, Color color) => new Label(text) { style = {
            fontSize = 10, color = new StyleColor(color), whiteSpace = WhiteSpace.Normal, marginBottom = 3f,
        } };

        /// <summary>
        /// A toolbar button, with primary ones given the accent background and bold text.
        /// </summary>
        static Button ModalButton(string text, Action action, bool primary)
        {
            var button = ToolbarButton(text, action);
            if (primary)
            {
                button.style.backgroundColor = new StyleColor(P.AccentDim);
                button.style.color = new StyleColor(P.TextPrimary);
                button.style.unityFontStyleAndWeight = FontStyle.Bold;
            }
            return button;
        }
        #endregion

        #region UI helpers
        static Label ToolbarLabel(string text) => new Label(text) { style = {
            fontSize = 10, color = new StyleColor(P.TextSecondary), marginRight = 4f,
        } };

        /// <summary>
        /// A compact button with a transparent 1-pixel border; the accent border appears on hover
        /// only while the button is enabled, so disabled buttons show no hover.
        /// </summary>
        static Button ToolbarButton(string text, Action action)
        {
            var button = new Button(action) { text = text };
            button.style.fontSize = 10;
            button.style.paddingLeft = 10;
            button.style.paddingRight = 10;
            button.style.paddingTop = 4;
            button.style.paddingBottom = 4;
            button.style.marginLeft = 4;
            button.style.color = new StyleColor(P.TextSecondary);
            button.style.backgroundColor = new StyleColor(P.BgRow);
            button.style.borderTopLeftRadius = 3;
            button.style.borderTopRightRadius = 3;
            button.style.borderBottomLeftRadius = 3;
            button.style.borderBottomRightRadius = 3;
            SetBorder(button, Color.clear);
            button.RegisterCallback<MouseEnterEvent>(_ =>
            {
                if (button.enabledInHierarchy) SetBorder(button, P.Accent);
            });
            button.RegisterCallback<MouseLeaveEvent>(_ => SetBorder(button, Color.clear));
            return button;
        }

        /// <summary>
        /// Returns the same label so it can wrap a Cell call inline.
        /// </summary>
        static Label AlignNumeric(Label label)
        {
            label.style.unityTextAlign = TextAnchor.MiddleRight;
            label.style.paddingRight = NUMERIC_GUTTER;
            return label;
        }

        /// <summary>
        /// The initial text is set without notifying, so building the toolbar fires no change
        /// callbacks; a null callback means the value is read on demand.
        /// </summary>
        static TextField NumberField(float width, string initial, Action<string> onChanged)
        {
            var field = new TextField();
            StyleInput(field, width);
            field.SetValueWithoutNotify(initial);
            if (onChanged != null)
                field.RegisterValueChangedCallback(e => onChanged(e.newValue));
            return field;
        }

        static void StyleInput(TextField field, float width)
        {
            // Unity TextField fields draw a border and padding of their own, so without zeroing the
            // external margins every control is taller than flexShrink 0 expects and rows overflow.
            field.style.width = width;
            // The 10-pixel right margin equals NUMERIC_GUTTER, which RowField relies on to line
            // fields up with their columns.
            field.style.marginRight = 10f;
            field.style.marginTop = 0;
            field.style.marginBottom = 0;
            field.style.fontSize = 10;
            // The inner text element is found by its built-in name and styled only when present.
            var input = field.Q("unity-text-input");
            if (input != null)
            {
                input.style.backgroundColor = new StyleColor(P.BgInput);
                input.style.color = new StyleColor(P.TextPrimary);
                input.style.paddingLeft = 4f;
                input.style.paddingTop = 1f;
                input.style.paddingBottom = 1f;
                input.style.minHeight = 16f;
            }
            SetBorder(field, P.Border);
        }

        /// <summary>
        /// A fixed or flexible column label whose overflowing text is clipped rather than widening
        /// the row.
        /// </summary>
        static Label Cell(string text, float width, Color color)
        {
            var label = new Label(text);
            label.style.fontSize = 10;
            label.style.color = new StyleColor(color);
            label.style.overflow = Overflow.Hidden;
            SizeColumn(label, width);
            return label;
        }

        // Zero width means a flexible column that takes the panel's remaining width, clipping long
        // text without pushing the columns after it off screen.
        static void SizeColumn(VisualElement el, float width)
        {
            // The flexible column still keeps at least 120 pixels before it clips.
            if (width <= 0f)
            {
                el.style.flexGrow = 1f;
                el.style.flexShrink = 1f;
                el.style.minWidth = 120f;
                return;
            }
            // Fixed columns never shrink, so they stay aligned with their headers when the panel
            // narrows.
            el.style.width = width;
            el.style.flexShrink = 0f;
        }

        /// <summary>
        /// Sets a 1-pixel border of one colour on all four sides; RowField also uses it to mark
        /// invalid text red.
        /// </summary>
        static void SetBorder(VisualElement element, Color color)
        {
            element.style.borderTopWidth = 1;
            element.style.borderBottomWidth = 1;
            element.style.borderLeftWidth = 1;
            element.style.borderRightWidth = 1;
            element.style.borderTopColor = new StyleColor(color);
            element.style.borderBottomColor = new StyleColor(color);
            element.style.borderLeftColor = new StyleColor(color);
            element.style.borderRightColor = new StyleColor(color);
        }

        void SetStatus(string text, Color color)
        {
            // Ignored before Build has created the status label.
            if (_statusLabel == null) return;
            _statusLabel.text = text;
            _statusLabel.style.color = new StyleColor(color);
        }

        /// <summary>
        /// Hiding only changes display, so the built elements and all editor state remain for the
        /// next open.
        /// </summary>
        void SetVisible(bool visible)
        {
            if (_root != null)
                _root.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// The elements of one rendered row, kept so UpdateRowViews and multi-row edits can change
        /// them without a rebuild.
        /// </summary>
        sealed class RowView
        {
            public GenerationTargetRow row;
            public VisualElement element;
            public Label preview;
            public Label boundary;
            /// <summary>
            /// Position in display order, used for alternating colours and range selection.
            /// </summary>
            public int index;
            /// <summary>
            /// Indexed by TARGET_COLUMN, MIN_COLUMN and MAX_COLUMN.
            /// </summary>
            public readonly TextField[] fields = new TextField[3];
        }

        /// <summary>
        /// One node of the path tree; path is the full dotted prefix and name is what the header
        /// shows, which after merging may span several segments.
        /// </summary>
        sealed class Group
        {
            public string path;
            public string name;
            public int depth;
            public Label countLabel;
            public readonly List<Group> groups = new List<Group>();
            public readonly List<GenerationTargetRow> rows = new List<GenerationTargetRow>();
            /// <summary>
            /// Rows of this group and of every nested group, gathered recursively on each call.
            /// </summary>
            public IEnumerable<GenerationTargetRow> AllRows => rows.Concat(groups.SelectMany(g => g.AllRows));
        }
        #endregion
    }
}
