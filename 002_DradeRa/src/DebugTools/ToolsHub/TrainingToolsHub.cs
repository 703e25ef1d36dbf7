/*
 * Shows a debug-tools overlay that F2 toggles, listing tools found by reflection. Spawn creates
 * the host only when config editing or forced levels are allowed; Awake tries to create and sort
 * one instance of each concrete ITrainingTool type in this assembly that carries
 * TrainingToolAttribute. Each Open builds a fresh TrainingToolContext, asks every tool whether it
 * is available and draws one row per tool; clicking an available row closes the hub and passes
 * that context to the tool's Open. Opening pauses training and closing resumes it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UIElements;

namespace DebugTools.ToolsHub
{
    [RequireComponent(typeof(UIDocument))]
    public class TrainingToolsHub : MonoBehaviour
    {
        /// <summary>
        /// Same PanelSettings resource as TrainingTagsPanel; this document keeps the default
        /// sorting order, so that panel's order of 10 draws above it.
        /// </summary>
        const string PANEL_SETTINGS_RESOURCE = "Tools/TrainingToolsHubPanel";

        static readonly Color BgSurface = new Color(0.11f, 0.12f, 0.15f);
        static readonly Color BgRow = new Color(0.13f, 0.14f, 0.17f);
        static readonly Color BgRowHover = new Color(0.18f, 0.20f, 0.25f);
        static readonly Color TextPrimary = new Color(0.90f, 0.92f, 0.96f);
        static readonly Color TextSecondary = new Color(0.55f, 0.60f, 0.70f);
        static readonly Color TextDim = new Color(0.35f, 0.38f, 0.45f);
        static readonly Color Border = new Color(0.20f, 0.22f, 0.28f);
        static readonly Color BorderStrong = new Color(0.30f, 0.34f, 0.42f);

        TrainingParent _trainingParent;

        UIDocument _doc;

        VisualElement _root;
        VisualElement _list;
        Label _contextLabel;

        bool _isOpen;
        public bool IsOpen => _isOpen;

        /// <summary>
        /// Tool instances with their sort keys, filled once in Awake; the same instances serve
        /// every opening.
        /// </summary>
        readonly List<(ITrainingTool tool, int order)> _tools = new List<(ITrainingTool, int)>();

        // =============================================
        // SPAWN
        // =============================================

        public static TrainingToolsHub Spawn(TrainingParent trainingParent)
        {
            // Without either permission, or without a training parent, no hub is created and the
            // caller gets null.
            if ((!TrainingConfig.isEditingConfig && !TrainingProgression.CanForceLevels) || trainingParent == null)
                return null;

            var existing = FindObjectOfType<TrainingToolsHub>(true);
            // An existing hub, active or not, is returned unchanged and keeps the parent it was
            // created with.
            if (existing != null) return existing;

            var panelSettings = Resources.Load<PanelSettings>(PANEL_SETTINGS_RESOURCE);
            if (panelSettings == null)
            {
                Debug.LogWarning(">>> TrainingToolsHub: missing PanelSettings at Resources/" + PANEL_SETTINGS_RESOURCE);
                return null;
            }

            var go = new GameObject("TrainingToolsHub");

            var doc = go.AddComponent<UIDocument>();
            doc.panelSettings = panelSettings;

            // Adding the component runs Awake and OnEnable at once, so the UIDocument and its
            // settings must already be in place; the parent is assigned only afterwards.
            var hub = go.AddComponent<TrainingToolsHub>();
            hub._trainingParent = trainingParent;

            // The hub starts hidden until F2 opens it.
            return hub;
        }

        // =============================================
        // LIFECYCLE
        // =============================================

        void Awake()
        {
            _doc = GetComponent<UIDocument>();
            // Tools are discovered once per component; only the UI is rebuilt on each OnEnable.
            DiscoverTools();
        }

        void OnEnable()
        {
            Build();
            SetVisible(false);
        }

        void OnDisable()
        {
            // Disabling an open hub still resumes training through Close.
            if (_isOpen)
            {
                Close();
            }
        }

        void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.F2))
            {
                // F2 toggles the hub, and the return skips the Escape check for that frame.
                if (_isOpen) Close();
                else Open();
                return;
            }

            // Escape only closes; it never opens the hub.
            if (_isOpen && Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
            }
        }

        // =============================================
        // OPEN / CLOSE
        // =============================================

        public void Open()
        {
            // Falls back to any TrainingParent in the scene when none was passed or the stored one
            // has been destroyed.
            if (_trainingParent == null)
                _trainingParent = FindObjectOfType<TrainingParent>();

            // Entries are rebuilt before showing, so availability and the context line reflect the
            // moment of opening.
            RefreshEntries();

            _isOpen = true;

            _trainingParent?.PauseTraining();
            CursorController.instance?.SetCursor(CursorSprite.Windows);

            SetVisible(true);
        }

        public void Close()
        {
            _isOpen = false;

            _trainingParent?.ResumeTraining();

            if (PopupsManager.instance == null || PopupsManager.instance.currentPopup == null)
            {
                CursorController.instance?.SetDefaultCursor();
            }

            SetVisible(false);
        }

        // =============================================
        // DISCOVERY
        // =============================================

        void DiscoverTools()
        {
            _tools.Clear();

            // Only types in the assembly that holds this hub are scanned.
            var types = typeof(TrainingToolsHub).Assembly.GetTypes();
            foreach (var type in types)
            {
                var attribute = type.GetCustomAttribute<TrainingToolAttribute>();

                // TrainingToolAttribute is declared with Inherited = false, so a subclass needs
                // its own attribute; abstract types and types not implementing ITrainingTool are
                // skipped as well.
                if (attribute == null || type.IsAbstract || !typeof(ITrainingTool).IsAssignableFrom(type))
                    continue;

                try
                {
                    // Activator.CreateInstance needs a public parameterless constructor; a type
                    // without one, or whose constructor throws, is logged and left out.
                    _tools.Add(((ITrainingTool)Activator.CreateInstance(type), attribute.Order));
                }
                catch (Exception exception)
                {
                    Debug.LogWarning(">>> TrainingToolsHub: could not create tool " + type.Name + " — " + exception.Message);
                }
            }

            // Lower Order comes first and ties go by ordinal name: tools with 50 "Zoom", 100
            // "Tags" and 100 "Levels" are listed Zoom, Levels, Tags.
            _tools.Sort((a, b) => a.order != b.order ? a.order.CompareTo(b.order) : string.CompareOrdinal(a.tool.Name, b.tool.Name));
        }

        // =============================================
        // REFRESH
        // =============================================

        TrainingToolContext BuildContext()
        {
            // A new context per refresh; the row click handlers capture it, so a tool opened later
            // still gets the data read when the hub was opened.
            return new TrainingToolContext
            {
                trainingParent = _trainingParent,
                trainingData   = TrainingConfig.GetCurrentTrainingData(),
                brain          = _trainingParent != null ? _trainingParent.Brain : null,
                hub            = this
            };
        }

        static string BuildContextText(TrainingToolContext context)
        {
            // Without current training data, the key and the task mode both show as a dash.
            var title = context.trainingData?.trainingTitle;

            string key  = title != null ? title.trainingKey.ToString() : "—";
            string mode = title != null ? EasingUtil.GetTaskMode(title.trainingKey).ToString() : "—";

            return key + "  ·  " + mode + "  ·  " + VersionUtilities.GetCurrentBuildMode() + " build  ·  TrainingsUG_Live/26.11.2/Trainings";
        }

        void RefreshEntries()
        {
            var context = BuildContext();

            _contextLabel.text = BuildContextText(context);

            _list.Clear();

            if (_tools.Count == 0)
            {
                _list.Add(new Label("No tools registered") { style = { color = new StyleColor(TextSecondary) } });
                return;
            }

            foreach (var entry in _tools)
            {
                var tool = entry.tool;

                bool available;
                string reason;

                try
                {
                    // A tool whose IsAvailable throws is listed as unavailable, with the exception
                    // message as its reason.
                    available = tool.IsAvailable(context, out reason);
                }
                catch (Exception exception)
                {
                    available = false;
                    reason = exception.Message;
                }

                _list.Add(BuildEntry(tool, available, reason, context));
            }
        }

        VisualElement BuildEntry(ITrainingTool tool, bool available, string reason, TrainingToolContext context)
        {
            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.alignItems = Align.Center;
            row.style.paddingLeft = 12;
            row.style.paddingRight = 12;
            row.style.paddingTop = 8;
            row.style.paddingBottom = 8;
            row.style.marginBottom = 4;
            row.style.backgroundColor = new StyleColor(BgRow);
            SetBorder(row, Border);
            // Unavailable rows are faded and get no hover or click handlers, so they cannot be
            // opened.
            row.style.opacity = available ? 1f : 0.45f;

            var name = new Label(tool.Name);
            name.style.fontSize = 12;
            name.style.color = new StyleColor(TextPrimary);
            name.style.flexGrow = 1;
            row.Add(name);

            // Available rows show no text here; unavailable ones show the tool's reason, or
            // "Unavailable" when it gave none.
            var right = new Label(available ? "" : (string.IsNullOrEmpty(reason) ? "Unavailable" : reason));
            right.style.fontSize = 10;
            right.style.color = new StyleColor(TextSecondary);
            right.style.unityTextAlign = TextAnchor.MiddleRight;
            right.style.whiteSpace = WhiteSpace.Normal;
            right.style.maxWidth = 240;
            row.Add(right);

            if (available)
            {
                row.RegisterCallback<MouseEnterEvent>(_ => { row.style.backgroundColor = new StyleColor(BgRowHover); });
                row.RegisterCallback<MouseLeaveEvent>(_ => { row.style.backgroundColor = new StyleColor(BgRow); });
                row.RegisterCallback<ClickEvent>(_ => OpenTool(tool, context));
            }

            return row;
        }

        void OpenTool(ITrainingTool tool, TrainingToolContext context)
        {
            // The hub closes first, resuming training and hiding itself, before the tool's Open
            // runs.
            Close();

            try
            {
                tool.Open(context);
            }
            catch (Exception exception)
            {
                // A failing tool is only logged, and the hub stays closed.
                Debug.LogError(">>> TrainingToolsHub: " + tool.Name + " failed to open — " + exception.Message);
            }
        }

        // =============================================
        // UI
        // =============================================

        void Build()
        {
            var uiRoot = _doc.rootVisualElement;
            uiRoot.Clear();

            // Full-screen frame (click outside closes)
            _root = new VisualElement();
            _root.style.position = Position.Absolute;
            _root.style.top = 0;
            _root.style.left = 0;
            _root.style.right = 0;
            _root.style.bottom = 0;
            _root.style.alignItems = Align.Center;
            _root.style.justifyContent = Justify.Center;
            _root.style.backgroundColor = new StyleColor(new Color(0f, 0f, 0f, 0.6f));
            // Position picking lets the backdrop itself receive clicks.
            _root.pickingMode = PickingMode.Position;

            _root.RegisterCallback<ClickEvent>(evt =>
            {
                // Clicks on the window or its children have another target, so only a click on the
                // dimmed area closes the hub.
                if (evt.target == _root)
                    Close();
            });

            uiRoot.Add(_root);

            // Window
            var window = new VisualElement();
            window.style.width = 480;
            window.style.maxHeight = new Length(80, LengthUnit.Percent);
            window.style.backgroundColor = new StyleColor(BgSurface);
            SetBorder(window, BorderStrong);
            _root.Add(window);

            // Header
            var header = new VisualElement();
            header.style.paddingLeft = 12;
            header.style.paddingRight = 12;
            header.style.paddingTop = 10;
            header.style.paddingBottom = 8;
            header.style.borderBottomWidth = 1;
            header.style.borderBottomColor = new StyleColor(Border);
            window.Add(header);

            var title = new Label("TOOLS");
            title.style.fontSize = 12;
            title.style.unityFontStyleAndWeight = FontStyle.Bold;
            title.style.color = new StyleColor(TextPrimary);
            header.Add(title);

            _contextLabel = new Label("");
            _contextLabel.style.fontSize = 10;
            _contextLabel.style.color = new StyleColor(TextSecondary);
            _contextLabel.style.whiteSpace = WhiteSpace.Normal;
            _contextLabel.style.marginTop = 2;
            header.Add(_contextLabel);

            // Entries
            var scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.style.flexGrow = 1;
            scroll.style.paddingLeft = 8;
            scroll.style.paddingRight = 8;
            scroll.style.paddingTop = 8;
            scroll.style.paddingBottom = 4;
            window.Add(scroll);

            // Rows are added to the scroll view's content container so they scroll.
            _list = scroll.contentContainer;

            var footer = new Label("F2 / Esc to close");
            footer.style.fontSize = 9;
            footer.style.color = new StyleColor(TextDim);
            footer.style.unityTextAlign = TextAnchor.MiddleRight;
            footer.style.paddingRight = 12;
            footer.style.paddingBottom = 6;
            window.Add(footer);
        }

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

        void SetVisible(bool visible)
        {
            // _root is null until Build has run.
            if (_root != null)
            {
                _root.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
            }
        }
    }
}
