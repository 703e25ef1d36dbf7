/*
 * Builds a UI Toolkit overlay for training tags and drives it through the TrainingTags calls. Open
 * finds or creates the host object, then OpenPanel pauses training and starts RefreshAsync, which
 * loads the tags, the next tag name and the comments together and fills the source dropdown and
 * the tag cards. Card buttons open a comment editor, save through UpdateComment, or switch tags;
 * CreateFromSource copies the chosen tag and then switches to the result, and switching closes the
 * panel and reloads training. The _busy flag keeps saves, creates, switches and the Escape key
 * from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DebugTools;
using UnityEngine;
using UnityEngine.UIElements;

namespace DebugTools.Tags
{
    /// <summary>
    /// Dev overlay for training versions: switch between the fetched dev tags, or copy the
    /// selected one into the next free year.month.patch tag (which becomes the training
    /// version).
    /// </summary>
    [RequireComponent(typeof(UIDocument))]
    public class TrainingTagsPanel : MonoBehaviour
    {
        /// <summary>
        /// Resources path of the PanelSettings asset; TrainingToolsHub loads the same path, so both
        /// overlays render through the same panel settings.
        /// </summary>
        private const string PANEL_SETTINGS_RESOURCE = "Tools/TrainingToolsHubPanel";

        /// <summary>
        /// Assigned by Open after the component exists, so it is still null during the first Awake
        /// and OnEnable; the ?. calls tolerate a null parent.
        /// </summary>
        private TrainingParent _trainingParent;
        private UIDocument _doc;
        private VisualElement _root;
        private Label _currentLabel;
        private Label _statusLabel;
        private ScrollView _tagList;
        private DropdownField _sourceField;

        // tag -> comment ("" for tags without one)
        private Dictionary<string, string> _comments = new Dictionary<string, string>();
        /// <summary>
        /// Comment typed in the Create section; it is passed to TrainingTags.Create as is and is
        /// not cleared afterwards.
        /// </summary>
        private TextField _commentField;
        
        /// <summary>
        /// Tags in LatestFirst order from the last successful refresh; they back both the dropdown
        /// choices and the card list.
        /// </summary>
        private string[] _tags = Array.Empty<string>();
        /// <summary>
        /// Only one card can show the editor at a time; a refresh or a successful save sets this
        /// back to null.
        /// </summary>
        private string _editingTag; // tag whose comment is open for editing, if any
        private Button _createButton;
        /// <summary>
        /// Set while a save or create is awaiting; SwitchTo, SaveComment, CreateFromSource and the
        /// Escape key do nothing while it is true.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// True between OpenPanel and Close; OnDisable and LateUpdate check it so Close runs only
        /// for an open panel.
        /// </summary>
        private bool _isOpen;

        /// <summary>Creates the overlay on first call and shows it.</summary>
        public static TrainingTagsPanel Open(TrainingParent trainingParent)
        {
            // Passing true also finds an inactive panel, so an earlier host object is reused
            // instead of a second one being made.
            var panel = FindObjectOfType<TrainingTagsPanel>(true);

            if (panel == null)
            {
                var settings = Resources.Load<PanelSettings>(PANEL_SETTINGS_RESOURCE);

                // Without the asset no overlay can be shown, and the caller gets null.
                if (settings == null)
                {
                    Debug.LogWarning(">>> TrainingTagsPanel: missing PanelSettings at Resources/" + PANEL_SETTINGS_RESOURCE);
                    return null;
                }

                var host = new GameObject("TrainingTagsPanel");
                // The UIDocument is added and given its settings before the panel component,
                // because AddComponent runs the panel's Awake and OnEnable at once and Build reads
                // the document's root there.
                var doc = host.AddComponent<UIDocument>();
                doc.panelSettings = settings;
                // Sorting order 10 draws this document above documents with a lower order on the
                // same panel settings, such as the hub, which leaves the default.
                doc.sortingOrder = 10;
                panel = host.AddComponent<TrainingTagsPanel>();
            }

            // Activating a reused inactive panel runs Awake/OnEnable, which builds the UI tree.
            panel.gameObject.SetActive(true);
            // Re-enabling a component that was disabled on an active object runs OnEnable, which
            // rebuilds the UI.
            panel.enabled = true;

            // The parent is replaced on every Open, so pausing and resuming act on whichever
            // training the last caller passed.
            panel._trainingParent = trainingParent;
            panel.OpenPanel();
            return panel;
        }

        private void Awake()
        {
            _doc = GetComponent<UIDocument>();
        }

        private void OnEnable()
        {
            Build();
            // Build leaves the tree displayed; it stays hidden until OpenPanel shows it.
            SetVisible(false);
        }

        private void OnDisable()
        {
            // Disabled while open — revert the paused training state
            if (_isOpen)
                Close();
        }

        private void LateUpdate()
        {
            // Escape is ignored while _busy, so the key cannot close the panel in the middle of a
            // save or create.
            if (_isOpen && !_busy && Input.GetKeyDown(KeyCode.Escape))
                Close();
        }

        private void OpenPanel()
        {
            _isOpen = true;
            // The pause is undone by Close, which Escape, the ✕ button, a switch and disabling the
            // component all reach.
            _trainingParent?.PauseTraining();
            CursorController.instance?.SetCursor(CursorSprite.Windows);
            SetVisible(true);
            // The returned task is not awaited; RefreshAsync catches fetch failures itself and
            // reports them in the status label.
            RefreshAsync();
        }

        public void Close()
        {
            _isOpen = false;
            _trainingParent?.ResumeTraining();

            // Skip the reset while a gameplay popup is back on screen — it restored the
            // arrow itself, and we'd clobber that.
            if (PopupsManager.instance == null || PopupsManager.instance.currentPopup == null)
                CursorController.instance?.SetDefaultCursor();
            SetVisible(false);
        }

        private async Task RefreshAsync()
        {
            // These labels are set before the first await, so the current tag and a loading
            // message show at once while the requests run.
            _currentLabel.text = "On " + TrainingTags.CurrentTag;
            _createButton.text = "Create next tag";
            SetStatus("Loading tags…", TextSecondary);

            try
            {
                // The three requests start together and WhenAll waits for all of them; if any
                // fails, the catch runs and the earlier tags, comments and cards stay as they
                // were.
                var tagsTask = TrainingTags.FetchDevTags();
                // NextTag gets the local clock time, so the offered tag name follows the machine's
                // date.
                var nextTask = TrainingTags.NextTag(DateTime.Now);
                var commentsTask = TrainingTags.FetchComments();

                await Task.WhenAll(tagsTask, nextTask, commentsTask);

                _comments = commentsTask.Result;
                // A reload closes any open comment editor and drops its unsaved text.
                _editingTag = null;
                _tags = TrainingTags.LatestFirst(tagsTask.Result);
                _sourceField.choices = _tags.ToList();
                // The dropdown keeps the current tag when it is in the list, otherwise takes the
                // first LatestFirst entry, or null when the list is empty, which CreateFromSource
                // then refuses.
                _sourceField.SetValueWithoutNotify(_tags.Contains(TrainingTags.CurrentTag)
                    ? TrainingTags.CurrentTag : _tags.FirstOrDefault());
                // The button label shows the name returned by NextTag.
                _createButton.text = "Create " + nextTask.Result;
                RebuildTagList();
                SetStatus("", TextSecondary);
            }
            catch (Exception e)
            {
                SetStatus("Could not load tags: " + e.Message, Danger);
            }
        }

        private void RebuildTagList()
        {
            // Every card is recreated from _tags, _comments and _editingTag, so a change to any of
            // them shows only after a rebuild.
            _tagList.Clear();

            foreach (var tag in _tags)
            {
                var isCurrent = tag == TrainingTags.CurrentTag;
                // A tag missing from _comments leaves comment null, which IsNullOrEmpty below
                // treats the same as an empty comment.
                _comments.TryGetValue(tag, out var comment);

                var card = new VisualElement();
                card.style.backgroundColor = new StyleColor(BgRow);
                card.style.marginBottom = 2;
                card.style.paddingLeft = 8;
                card.style.paddingTop = 3;
                card.style.paddingBottom = 3;
                card.style.paddingRight = 4;

                var row = Row();

                var tagLabel = new Label(isCurrent ? tag + "  (current)" : tag);
                tagLabel.style.flexGrow = 1;
                tagLabel.style.color = new StyleColor(isCurrent ? Accent : TextPrimary);
                row.Add(tagLabel);

                // The card being edited hides its Comment button; the editor's Cancel and Save
                // take its place.
                if (_editingTag != tag)
                {
                    // Since C# 5 each foreach iteration has its own tag variable, so every lambda
                    // acts on its own card's tag.
                    var commentButton = StyledButton("Comment", () => EditComment(tag), BgRow);
                    row.Add(commentButton);
                }

                var switchButton = StyledButton("Switch", () => SwitchTo(tag), BgButton);
                // The tag already in use cannot be switched to.
                switchButton.SetEnabled(!isCurrent);
                row.Add(switchButton);

                card.Add(row);

                // A card shows either the editor or, for a non-empty comment, a hint with its
                // text, never both.
                if (_editingTag == tag)
                    card.Add(CommentEditor(tag, comment));
                else if (!string.IsNullOrEmpty(comment))
                    card.Add(Hint(comment));

                _tagList.Add(card);
            }
        }

        private void EditComment(string tag)
        {
            // Passing null, as Cancel does, closes the editor; opening a second card's editor
            // discards the first one's unsaved text, since only one tag is tracked.
            _editingTag = tag;
            RebuildTagList();
        }

        private VisualElement CommentEditor(string tag, string comment)
        {
            var editor = new VisualElement();

            // The field starts from the cached comment, or empty when the tag had none.
            var field = new TextField { multiline = true, value = comment ?? "" };
            field.style.marginLeft = 0;
            field.style.marginTop = 4;
            field.style.minHeight = 40;
            field.style.whiteSpace = WhiteSpace.Normal;
            StyleInput(field);
            editor.Add(field);

            var row = Row();
            row.style.justifyContent = Justify.FlexEnd;
            row.style.marginTop = 2;
            row.Add(StyledButton("Cancel", () => EditComment(null), BgRow));
            // field.value is read when Save is clicked, so the text as typed at that moment is
            // sent.
            row.Add(StyledButton("Save", () => SaveComment(tag, field.value), AccentDim));
            editor.Add(row);

            return editor;
        }

        /// <summary>
        /// Nothing awaits this async void method, so its failures are caught and reported here.
        /// </summary>
        private async void SaveComment(string tag, string comment)
        {
            // Shares the _busy guard with create, so a second save or a create cannot start until
            // this one ends.
            if (_busy)
                return;

            _busy = true;
            SetStatus("Saving the comment on " + tag + "…", TextSecondary);

            try
            {
                await TrainingTags.UpdateComment(tag, comment);
                // After UpdateComment completes, the cache stores the trimmed text (empty for
                // null) so the cards show it without a refetch; "  fixed level 3 " is shown as
                // "fixed level 3".
                _comments[tag] = comment?.Trim() ?? "";
                _editingTag = null;
                RebuildTagList();
                SetStatus("Comment saved on " + tag + ".", TextSecondary);
            }
            catch (Exception e)
            {
                // The list is not rebuilt here, so the editor stays open with the typed text.
                SetStatus("Could not save the comment: " + e.Message, Danger);
                Debug.LogException(e);
            }
            finally
            {
                // Cleared in finally so a failed save does not leave the panel locked.
                _busy = false;
            }
        }

        private void SwitchTo(string tag)
        {
            if (_busy)
                return;

            // The tag is changed first, then Close hides the panel and resumes training, then the
            // training reloads.
            TrainingTags.SwitchTo(tag);
            Close();
            TrainingLoader.ReloadTraining();
        }

        private async void CreateFromSource()
        {
            // Read before the guard; with no tags loaded it is null or empty and nothing happens.
            var source = _sourceField.value;

            if (_busy || string.IsNullOrEmpty(source))
                return;

            _busy = true;
            // The button stays disabled while the copy runs, on top of the _busy guard.
            _createButton.SetEnabled(false);
            SetStatus("Copying " + source + "…", TextSecondary);

            try
            {
                // Create returns the new tag's name, which is switched to straight away.
                var newTag = await TrainingTags.Create(source, _commentField.value);

                // SwitchTo ignores calls while busy
                _busy = false;
                SwitchTo(newTag);
            }
            catch (Exception e)
            {
                SetStatus("Create failed: " + e.Message, Danger);
                Debug.LogException(e);
            }
            finally
            {
                // finally also runs after SwitchTo, so the button is re-enabled even though the
                // panel has already closed.
                _busy = false;
                _createButton.SetEnabled(true);
            }
        }

        private void Build()
        {
            var root = _doc.rootVisualElement;
            // Clearing first keeps repeated OnEnable calls from stacking copies of the UI.
            root.Clear();

            // Dim backdrop + centered panel
            _root = new VisualElement();
            // Absolute position with zero insets stretches the dim layer over the whole document,
            // and centering puts the panel in its middle; unlike the hub, a click on this layer
            // does not close the panel.
            _root.style.position = Position.Absolute;
            _root.style.top = 0;
            _root.style.left = 0;
            _root.style.right = 0;
            _root.style.bottom = 0;
            _root.style.alignItems = Align.Center;
            _root.style.justifyContent = Justify.Center;
            _root.style.backgroundColor = new StyleColor(new Color(0f, 0f, 0f, 0.6f));
            root.Add(_root);

            var panel = new VisualElement();
            panel.style.width = 480;
            // The panel grows up to 85% of the backdrop's height; past that the tag list shrinks.
            panel.style.maxHeight = new StyleLength(new Length(85, LengthUnit.Percent));
            panel.style.backgroundColor = new StyleColor(BgSurface);
            panel.style.paddingLeft = 12;
            panel.style.paddingRight = 12;
            panel.style.paddingTop = 10;
            panel.style.paddingBottom = 12;
            SetBorder(panel, BorderStrong);
            _root.Add(panel);

            // Header
            var headerRow = Row();
            var title = new Label("Training tags");
            title.style.flexGrow = 1;
            title.style.fontSize = 14;
            title.style.unityFontStyleAndWeight = FontStyle.Bold;
            title.style.color = new StyleColor(TextPrimary);
            headerRow.Add(title);
            headerRow.Add(StyledButton("✕", Close, BgRow));
            panel.Add(headerRow);

            _currentLabel = new Label();
            _currentLabel.style.color = new StyleColor(Accent);
            _currentLabel.style.marginBottom = 8;
            panel.Add(_currentLabel);

            // Copy section
            panel.Add(SectionLabel("Create"));

            var copyRow = Row();
            var fromLabel = new Label("From");
            fromLabel.style.color = new StyleColor(TextPrimary);
            fromLabel.style.marginRight = 6;
            copyRow.Add(fromLabel);

            _sourceField = new DropdownField();
            _sourceField.style.flexGrow = 1;
            _sourceField.style.flexShrink = 1;
            _sourceField.style.minWidth = 0;
            _sourceField.style.marginLeft = 0;
            StyleInput(_sourceField);
            copyRow.Add(_sourceField);

            _createButton = StyledButton("Create next tag", CreateFromSource, AccentDim);
            copyRow.Add(_createButton);
            panel.Add(copyRow);

            _commentField = new TextField { multiline = true };
            _commentField.style.marginLeft = 0;
            _commentField.style.marginTop = 4;
            _commentField.style.minHeight = 40;
            _commentField.style.whiteSpace = WhiteSpace.Normal;
            StyleInput(_commentField);
            panel.Add(SectionLabel("Comment (optional)"));
            panel.Add(_commentField);
            panel.Add(Hint("Copies the chosen tag into the next free year.month.patch tag, then switches to it."));

            // Tag list
            panel.Add(SectionLabel("Switch"));

            _tagList = new ScrollView(ScrollViewMode.Vertical);
            // flexShrink lets the list give up height once the panel reaches its maximum, and
            // maxHeight caps it at 260 otherwise; longer lists scroll.
            _tagList.style.flexShrink = 1;
            _tagList.style.maxHeight = 260;
            _tagList.mouseWheelScrollSize = 90f;
            panel.Add(_tagList);

            panel.Add(Hint("Switching or creating reloads this training from the new tag."));

            _statusLabel = new Label();
            _statusLabel.style.marginTop = 6;
            _statusLabel.style.whiteSpace = WhiteSpace.Normal;
            panel.Add(_statusLabel);
        }

        private static VisualElement Row()
        {
            // Horizontal row with its children centered vertically; used for the header, the
            // create row, the editor buttons and each card.
            return new VisualElement { style = { flexDirection = FlexDirection.Row, alignItems = Align.Center } };
        }

        private static Button StyledButton(string text, Action onClick, Color background)
        {
            var button = new Button(onClick);
            button.text = text;
            button.style.backgroundColor = new StyleColor(background);
            button.style.color = new StyleColor(TextPrimary);
            button.style.paddingLeft = 10;
            button.style.paddingRight = 10;
            button.style.paddingTop = 4;
            button.style.paddingBottom = 4;
            SetBorder(button, Border);
            SetRadius(button, 4f);
            return button;
        }

        private static void StyleInput(VisualElement field)
        {
            // Finds the inner input element by its USS class; a field without one keeps its
            // default look.
            var input = field.Q(null, "unity-base-field__input");

            if (input == null)
                return;

            input.style.backgroundColor = new StyleColor(BgInput);
            input.style.color = new StyleColor(TextPrimary);
            SetBorder(input, Border);
            SetRadius(input, 4f);

            // Nested text elements (e.g. a dropdown's selected value) need recoloring too
            foreach (var text in input.Query<TextElement>().ToList())
                text.style.color = new StyleColor(TextPrimary);
        }

        private static void SetRadius(VisualElement element, float radius)
        {
            element.style.borderTopLeftRadius = radius;
            element.style.borderTopRightRadius = radius;
            element.style.borderBottomLeftRadius = radius;
            element.style.borderBottomRightRadius = radius;
        }

        private static Label SectionLabel(string text)
        {
            var label = new Label(text);
            label.style.marginTop = 6;
            label.style.marginBottom = 2;
            label.style.unityFontStyleAndWeight = FontStyle.Bold;
            label.style.color = new StyleColor(TextSecondary);
            return label;
        }

        private static Label Hint(string text)
        {
            var label = new Label(text);
            label.style.fontSize = 10;
            label.style.whiteSpace = WhiteSpace.Normal;
            label.style.color = new StyleColor(TextSecondary);
            return label;
        }

        private void SetStatus(string text, Color color)
        {
            // An empty text clears the status; errors use Danger and other messages TextSecondary.
            _statusLabel.text = text;
            _statusLabel.style.color = new StyleColor(color);
        }

        private void SetVisible(bool visible)
        {
            // _root is null until Build has run, and the call is then ignored.
            if (_root != null)
                _root.style.display = visible ? DisplayStyle.Flex : DisplayStyle.None;
        }

        private static void SetBorder(VisualElement element, Color color)
        {
            element.style.borderTopWidth = 1;
            element.style.borderBottomWidth = 1;
            element.style.borderLeftWidth = 1;
            element.style.borderRightWidth = 1;
            element.style.borderTopColor = color;
            element.style.borderBottomColor = color;
            element.style.borderLeftColor = color;
            element.style.borderRightColor = color;
        }

        // Dev-overlay palette (dark)
        private static readonly Color BgSurface = new Color(0.11f, 0.12f, 0.15f);
        private static readonly Color BgRow = new Color(0.13f, 0.14f, 0.17f);
        private static readonly Color BgInput = new Color(0.09f, 0.1f, 0.12f);
        private static readonly Color BgButton = new Color(0.18f, 0.2f, 0.25f);
        private static readonly Color AccentDim = new Color(0.18f, 0.38f, 0.72f);
        private static readonly Color Accent = new Color(0.3f, 0.58f, 1f);
        private static readonly Color Danger = new Color(0.88f, 0.35f, 0.35f);
        private static readonly Color TextPrimary = new Color(0.9f, 0.92f, 0.96f);
        private static readonly Color TextSecondary = new Color(0.55f, 0.6f, 0.7f);
        private static readonly Color Border = new Color(0.2f, 0.22f, 0.28f);
        private static readonly Color BorderStrong = new Color(0.3f, 0.34f, 0.42f);
    }
}
