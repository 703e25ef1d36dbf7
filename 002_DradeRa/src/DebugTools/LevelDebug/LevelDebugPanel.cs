/*
 * Lets the player view and change a training's current level and highest unlocked level at
 * runtime. Open reuses any existing panel or creates a GameObject with a UIDocument and this
 * component, binds the training, and shows the panel. The UI tree is rebuilt hidden on every
 * enable and filled from the training data each time it opens. Opening pauses the training and
 * switches to the windowed cursor, and closing undoes both. Every edit clamps the levels, saves
 * them through TrainingConfigData, closes the panel and then reloads the training.
 */
#nullable disable
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace DebugTools.LevelDebug
{
    // Player level editor for a training. Sits on its own UIDocument and
    // reads/writes through the real TrainingConfigData.
    [RequireComponent(typeof(UIDocument))]
    public class LevelDebugPanel : MonoBehaviour
    {
        /// <summary>
        /// Resources path of the PanelSettings asset the spawned UIDocument needs; if it cannot be
        /// loaded, Open logs a warning and returns null, so callers must handle a null panel.
        /// </summary>
        private const string PANEL_SETTINGS_RESOURCE = "Tools/TrainingToolsHubPanel";

        // ---- Palette ----
        private static readonly Color BgSurface = new Color(0.11f, 0.12f, 0.15f);
        private static readonly Color BgRow = new Color(0.13f, 0.14f, 0.17f);
        private static readonly Color BgInput = new Color(0.09f, 0.10f, 0.12f);
        private static readonly Color BgButton = new Color(0.18f, 0.20f, 0.25f);
        private static readonly Color AccentDim = new Color(0.18f, 0.38f, 0.72f);
        private static readonly Color Accent = new Color(0.30f, 0.58f, 1.00f);
        private static readonly Color Danger = new Color(0.88f, 0.35f, 0.35f);
        private static readonly Color TextPrimary = new Color(0.90f, 0.92f, 0.96f);
        private static readonly Color TextSecondary = new Color(0.55f, 0.60f, 0.70f);
        private static readonly Color Border = new Color(0.20f, 0.22f, 0.28f);
        private static readonly Color BorderStrong = new Color(0.30f, 0.34f, 0.42f);

        private TrainingParent _trainingParent;
        private TrainingConfigData _trainingData;

        private UIDocument _doc;
        private VisualElement _root;
        private Label _currentLabel;
        private Label _statusLabel;
        private TextField _levelField;
        private TextField _highestField;
        private bool _isOpen;

        // Adopt (or spawn) a LevelDebugPanel bound to the given training.
        public static LevelDebugPanel Open(TrainingParent trainingParent, TrainingConfigData trainingData)
        {
            // Passing true includes inactive objects in the search, so an existing panel is reused
            // instead of a second one being spawned.
            LevelDebugPanel panel = FindObjectOfType<LevelDebugPanel>(true);
            if (panel == null)
            {
                var panelSettings = Resources.Load<PanelSettings>(PANEL_SETTINGS_RESOURCE);
                if (panelSettings == null)
                {
                    Debug.LogWarning($">>> {nameof(LevelDebugPanel)}: missing PanelSettings at Resources/{PANEL_SETTINGS_RESOURCE}");
                    return null;
                }
                var holder = new GameObject($"{nameof(LevelDebugPanel)}");
                var doc = holder.AddComponent<UIDocument>();
                doc.panelSettings = panelSettings;
                // A sort order of 10 draws this document above UIDocuments with a lower sorting
                // order.
                doc.sortingOrder = 10;
                // The UIDocument is added first because Awake fetches it; on this active
                // GameObject AddComponent runs Awake and OnEnable at once, so Build has created
                // the labels and fields before OpenPanel writes to them.
                panel = holder.AddComponent<LevelDebugPanel>();
            }
            // The bindings are overwritten on every call, so a reused panel always edits the most
            // recently passed training.
            panel._trainingParent = trainingParent;
            panel._trainingData = trainingData;
            panel.OpenPanel();
            return panel;
        }

        void Awake()
        {
            _doc = GetComponent<UIDocument>();
        }

        void OnEnable()
        {
            // Build clears and recreates the whole tree on each enable, and the panel starts
            // hidden until OpenPanel shows it.
            Build();
            SetVisible(false);
        }

        void OnDisable()
        {
            // Disabling the component while it is open still resumes the training and restores the
            // cursor, so the game is not left paused.
            if (_isOpen)
            {
                Close();
            }
        }

        void LateUpdate()
        {
            // Escape closes the panel only while it is open.
            if (_isOpen && Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
            }
        }

        private void OpenPanel()
        {
            _isOpen = true;
            // Null-conditional calls skip the pause and the cursor change when there is no parent
            // or cursor controller.
            _trainingParent?.PauseTraining();
            CursorController.instance?.SetCursor(CursorSprite.Windows);

            _currentLabel.text = $"{_trainingData.trainingTitle.trainingKey}: " +
                $"level {_trainingData.level}, highest unlocked {_trainingData.highestUnlockedLevel}";
            // The fields are refilled from the data on each open; SetValueWithoutNotify sets the
            // text without raising change events.
            _levelField.SetValueWithoutNotify(_trainingData.level.ToString());
            _highestField.SetValueWithoutNotify(_trainingData.highestUnlockedLevel.ToString());
            SetStatus("", TextSecondary);
            SetVisible(true);
        }

        public void Close()
        {
            _isOpen = false;
            _trainingParent?.ResumeTraining();
            // Only drop back to the default game cursor if no popup is showing.
            if (PopupsManager.instance == null || PopupsManager.instance.currentPopup == null)
            {
                CursorController.instance?.SetDefaultCursor();
            }
            SetVisible(false);
        }

        private void UnlockNext()
        {
            // Raises highest unlocked by one and moves the current level onto it; for example,
            // highest 4 gives level 5 and highest 5.
            int next = _trainingData.highestUnlockedLevel + 1;
            ApplyLevels(next, next);
        }

        private void LevelDown()
        {
            // At level 1 this asks for 0, which ApplyLevels clamps back to 1; the highest unlocked
            // level is passed through unchanged.
            ApplyLevels(_trainingData.level - 1, _trainingData.highestUnlockedLevel);
        }

        private void ApplyFields()
        {
            // Both fields must parse as integers, and the level is checked first; on failure
            // nothing is saved and the panel stays open showing the error.
            if (!int.TryParse(_levelField.value, out int level)
                || !int.TryParse(_highestField.value, out int highest))
            {
                SetStatus("Level and highest unlocked must be numbers.", Danger);
                return;
            }
            ApplyLevels(level, highest);
        }

        // Saves the new levels, then reloads the training so everything
        // recomputes from the new level.
        private void ApplyLevels(int level, int highest)
        {
            // Level is at least 1, and highest unlocked never drops below the new level or its
            // stored value. Example: level 0, highest 3, stored highest 5 gives level 1 and
            // highest 5. Level 8, highest 3, stored 5 gives highest 8.
            level = Math.Max(level, 1);
            _trainingData.level = level;
            _trainingData.highestUnlockedLevel = Math.Max(Math.Max(highest, level), _trainingData.highestUnlockedLevel);
            // The levels are saved before the reload, and Close runs first so the training is
            // resumed and the cursor restored.
            _trainingData.SaveTrainingProperties();
            Close();
            TrainingLoader.ReloadTraining();
        }

        private void Build()
        {
            var root = _doc.rootVisualElement;
            // Clearing the document root keeps repeated enables from stacking copies of the panel.
            root.Clear();

            _root = new VisualElement();
            _root.style.position = Position.Absolute;
            _root.style.top = 0;
            _root.style.left = 0;
            _root.style.right = 0;
            _root.style.bottom = 0;
            _root.style.alignItems = Align.Center;
            _root.style.justifyContent = Justify.Center;
            // A full-screen, semi-transparent black overlay that centers the panel and covers the
            // game behind it; SetVisible toggles this element.
            _root.style.backgroundColor = new StyleColor(new Color(0f, 0f, 0f, 0.6f));
            root.Add(_root);

            var surface = new VisualElement();
            surface.style.width = 400;
            surface.style.backgroundColor = new StyleColor(BgSurface);
            surface.style.paddingLeft = 12;
            surface.style.paddingRight = 12;
            surface.style.paddingTop = 10;
            surface.style.paddingBottom = 12;
            SetBorder(surface, BorderStrong);
            _root.Add(surface);

            // Header
            var headerRow = Row();
            var title = new Label("Level debug");
            title.style.flexGrow = 1;
            title.style.fontSize = 14;
            title.style.unityFontStyleAndWeight = FontStyle.Bold;
            title.style.color = new StyleColor(TextPrimary);
            headerRow.Add(title);
            // The ✕ button calls the same Close method as Escape, leaving the levels unsaved.
            headerRow.Add(StyledButton("✕", Close, BgRow));
            surface.Add(headerRow);

            _currentLabel = new Label();
            _currentLabel.style.color = new StyleColor(Accent);
            _currentLabel.style.marginBottom = 8;
            surface.Add(_currentLabel);

            _levelField = NumberField("Level");
            surface.Add(_levelField);
            _highestField = NumberField("Highest unlocked");
            surface.Add(_highestField);

            var buttonRow = Row();
            buttonRow.style.justifyContent = Justify.FlexEnd;
            buttonRow.style.marginTop = 6;
            buttonRow.Add(StyledButton("Level down", LevelDown, BgButton));
            buttonRow.Add(StyledButton("Unlock next", UnlockNext, BgButton));
            buttonRow.Add(StyledButton("Save and reload", ApplyFields, AccentDim));
            surface.Add(buttonRow);

            var note = new Label("Writes your real TrainingConfig record. Highest unlocked can only go up, and a level above it raises it.");
            note.style.fontSize = 10;
            note.style.marginTop = 6;
            note.style.whiteSpace = WhiteSpace.Normal;
            note.style.color = new StyleColor(TextSecondary);
            surface.Add(note);

            _statusLabel = new Label();
            _statusLabel.style.marginTop = 6;
            _statusLabel.style.whiteSpace = WhiteSpace.Normal;
            surface.Add(_statusLabel);
        }

        private static TextField NumberField(string label)
        {
            // A plain TextField instead of an integer field; the text is parsed only when Save and
            // reload is pressed.
            var field = new TextField(label) { style = { marginLeft = 0, marginBottom = 4 } };
            field.labelElement.style.color = new StyleColor(TextPrimary);
            StyleInput(field);
            return field;
        }

        private static VisualElement Row()
        {
            return new VisualElement { style = { flexDirection = FlexDirection.Row, alignItems = Align.Center } };
        }

        private static Button StyledButton(string text, Action onClick, Color background)
        {
            var b = new Button(onClick);
            b.text = text;
            b.style.backgroundColor = new StyleColor(background);
            b.style.color = new StyleColor(TextPrimary);
            b.style.paddingLeft = 10;
            b.style.paddingRight = 10;
            b.style.paddingTop = 4;
            b.style.paddingBottom = 4;
            SetBorder(b, Border);
            return b;
        }

        private static void StyleInput(VisualElement field)
        {
            // Finds the field's inner input box by its USS class name; if none is found, the field
            // keeps its default styling.
            var input = field.Q(className: "unity-base-field__input");
            if (input == null) return;
            input.style.backgroundColor = new StyleColor(BgInput);
            input.style.color = new StyleColor(TextPrimary);
            SetBorder(input, Border);
            // ToList copies the query results before the loop recolors each text element inside
            // the input.
            foreach (var child in input.Query<TextElement>().ToList())
            {
                child.style.color = new StyleColor(TextPrimary);
            }
        }

        private void SetStatus(string text, Color color)
        {
            // The status text is cleared on every open and set in red when parsing fails.
            _statusLabel.text = text;
            _statusLabel.style.color = new StyleColor(color);
        }

        private void SetVisible(bool visible)
        {
            // The null check lets SetVisible run before Build has created the overlay; hiding uses
            // display None, so the hidden overlay takes no layout space.
            if (_root != null)
            {
                _root.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
            }
        }

        private static void SetBorder(VisualElement element, Color color)
        {
            // Gives the element a one-pixel border of one color on all four sides.
            element.style.borderTopWidth = 1;
            element.style.borderBottomWidth = 1;
            element.style.borderLeftWidth = 1;
            element.style.borderRightWidth = 1;
            element.style.borderTopColor = color;
            element.style.borderBottomColor = color;
            element.style.borderLeftColor = color;
            element.style.borderRightColor = color;
        }
    }
}
