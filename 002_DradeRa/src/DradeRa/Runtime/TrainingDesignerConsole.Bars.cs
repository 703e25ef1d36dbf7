// TrainingDesignerConsole.cs
// A standalone UI Toolkit dev console for DradeRa.
// Attach to a GameObject, assign a UIDocument, and it builds everything in code.
// No Unity Inspector layout work needed — the panel is entirely self-contained.

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using BehaviorDesigner.Runtime;
using DradeRa.Runtime;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        // ── Async version-list population (called after card is shown, includes spinner) ─
        private async System.Threading.Tasks.Task FetchAndPopulateVersionList(VisualElement card, Label loadingLbl, VisualElement backdrop)
        {
            var tags = await FetchLevellingTagsAsync();
            // The await hands control back to the UI, so the backdrop may already have been
            // detached by the time the tags arrive; checking its parent stops the code from adding
            // content to a card that is no longer shown.
            if (backdrop.parent == null) return; // user cancelled while loading

            // The loading label is removed before any outcome is added, so the spinner text never
            // sits beside the error message or the list.
            loadingLbl.RemoveFromHierarchy();

            // A null result and an empty array are treated the same: a single error label is added
            // and no scroll list is built.
            if (tags == null || tags.Length == 0)
            {
                var err = new Label("Could not load versions.");
                err.style.fontSize = 11; err.style.color = new StyleColor(P.Danger);
                card.Add(err);
                return;
            }

            // The height cap of 220 keeps the card compact; longer tag lists scroll inside it
            // rather than growing the card.
            var scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.style.maxHeight = 220;
            scroll.style.marginTop = 2;
            card.Add(scroll);

            // Enumerable.Reverse walks the array from last to first, so tags ["a","b","c"] appear
            // as c, b, a.
            foreach (var vTag in tags.Reverse())
            {
                // The click lambda below captures this local, so each button switches to its own
                // tag.
                var tag     = vTag;
                // This is exact, case-sensitive string equality against the active tag, so only a
                // tag identical to _activeVersionTag gets the highlight.
                var isCurrent = tag == _activeVersionTag;
                // The parent check makes a click after the picker has already closed do nothing.
                // The backdrop is removed before RequestSwitchTag, so the picker is dismissed
                // before the switch starts.
                var btn = new Button(() => { if (backdrop.parent == null) return; backdrop.RemoveFromHierarchy(); RequestSwitchTag(tag); }) { text = tag };
                btn.style.marginBottom      = 2;
                btn.style.paddingTop        = 5;  btn.style.paddingBottom = 5;
                btn.style.paddingLeft       = 8;  btn.style.paddingRight  = 8;
                btn.style.fontSize          = 12;
                btn.style.unityTextAlign    = TextAnchor.MiddleLeft;
                NoBorder(btn); Radius(btn, 4f);
                // The current version uses the accent colours and all other rows use the plain row
                // colours, so the active tag stands out in the list.
                if (isCurrent)
                {
                    btn.style.color           = new StyleColor(P.Accent);
                    btn.style.backgroundColor = new StyleColor(P.AccentDim);
                }
                else
                {
                    btn.style.color           = new StyleColor(P.TextPrimary);
                    btn.style.backgroundColor = new StyleColor(P.BgRow);
                }
                scroll.Add(btn);
            }
        }

        // ── Toolbar helpers ───────────────────────────────────────────────
        Button ToolbarBtn(string text, Color color)
        {
            // No click handler is attached here; callers register their own. The helper only
            // applies the shared toolbar styling, with the caller choosing the text colour.
            var btn = new Button { text = text };
            btn.style.marginRight      = 4;
            btn.style.paddingLeft = btn.style.paddingRight = 10;
            btn.style.paddingTop  = btn.style.paddingBottom = 5;
            btn.style.fontSize         = 11;
            btn.style.color            = new StyleColor(color);
            btn.style.backgroundColor  = new StyleColor(P.BgSurface);
            Radius(btn, 4f); NoBorder(btn);
            return btn;
        }

        Label VersionBadge(string version)
        {
            // Builds a small dimmed pill showing the given version text, with a 4-pixel left
            // margin so it sits slightly apart from whatever precedes it.
            var el = new Label(version) { style = { fontSize = 10, color = new StyleColor(P.TextDim),
                backgroundColor = new StyleColor(P.BgSurface),
                paddingLeft = 6, paddingRight = 6, paddingTop = 3, paddingBottom = 3,
                marginLeft = 4 } };
            Radius(el, 3f);
            return el;
        }

        // ── Info bar ──────────────────────────────────────────────────────
        VisualElement BuildInfoBar()
        {
            // Lays out one row: a "TRAINING" caption, the selected key, the status text and the
            // Load button, over a bottom border.
            var bar = new VisualElement();
            bar.style.flexDirection      = FlexDirection.Row;
            bar.style.alignItems         = Align.Center;
            bar.style.paddingLeft        = 16;
            bar.style.paddingRight       = 16;
            bar.style.paddingTop         = 10;
            bar.style.paddingBottom      = 10;
            bar.style.backgroundColor    = new StyleColor(P.BgSurface);
            bar.style.borderBottomWidth  = 1;
            bar.style.borderBottomColor  = new StyleColor(P.Border);

            var brainLabel = new Label("TRAINING");
            brainLabel.style.fontSize = 10; brainLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
            brainLabel.style.color = new StyleColor(P.TextDim);
            brainLabel.style.marginRight = 10;
            bar.Add(brainLabel);

            // When no training key is selected (null or empty), a dash is shown. The label is kept
            // in a field so it can be updated later without rebuilding the bar.
            _trainingKeyLabel = new Label(!string.IsNullOrEmpty(_selectedTrainingKey) ? _selectedTrainingKey : "—");
            // flexGrow lets the key label take all spare width, which pushes the status label and
            // the Load button to the right edge.
            _trainingKeyLabel.style.flexGrow    = 1;
            _trainingKeyLabel.style.fontSize    = 14;
            _trainingKeyLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
            _trainingKeyLabel.style.color       = new StyleColor(P.Accent);
            _trainingKeyLabel.style.overflow    = Overflow.Hidden;
            bar.Add(_trainingKeyLabel);

            // The status label starts empty. flexShrink and hidden overflow let long status text
            // shrink and clip instead of pushing the Load button out of the row.
            _statusLabel = new Label("");
            _statusLabel.style.fontSize    = 10;
            _statusLabel.style.marginRight = 14;
            _statusLabel.style.color       = new StyleColor(P.TextDim);
            _statusLabel.style.flexShrink  = 1;
            _statusLabel.style.overflow    = Overflow.Hidden;
            bar.Add(_statusLabel);


            // Clicking Load calls RequestLoad directly; the bar holds no other load logic.
            var loadBtn = new Button(RequestLoad) { text = "↓  Load" };
            loadBtn.style.paddingLeft = loadBtn.style.paddingRight = 16;
            loadBtn.style.paddingTop  = loadBtn.style.paddingBottom = 6;
            loadBtn.style.fontSize         = 11;
            loadBtn.style.color            = new StyleColor(P.TextPrimary);
            loadBtn.style.backgroundColor  = new StyleColor(P.AccentDim);
            Radius(loadBtn, 4f); NoBorder(loadBtn);
            bar.Add(loadBtn);

            return bar;
        }

        // ── Search bar ────────────────────────────────────────────────────
        VisualElement BuildSearchBar()
        {
            var bar = new VisualElement();
            bar.style.flexDirection   = FlexDirection.Row;
            bar.style.alignItems      = Align.Center;
            bar.style.paddingLeft     = 16;
            bar.style.paddingRight    = 16;
            bar.style.paddingTop      = 8;
            bar.style.paddingBottom   = 8;
            bar.style.borderBottomWidth = 1;
            bar.style.borderBottomColor = new StyleColor(P.Border);

            var icon = new Label("⌕");
            icon.style.fontSize    = 15;
            icon.style.color       = new StyleColor(P.TextDim);
            icon.style.marginRight = 6;
            icon.style.flexShrink  = 0;
            bar.Add(icon);

            // minWidth 0 lets the field shrink below its content width, so a long filter string
            // cannot widen the bar.
            var filterField = new TextField();
            filterField.style.flexGrow   = 1;
            filterField.style.flexShrink = 1;
            filterField.style.minWidth   = 0;
            StyleInput(filterField);
            // Every edit stores the new text, with null turned into "", and then calls ApplyFilter
            // again, so filtering follows each keystroke.
            filterField.RegisterValueChangedCallback(evt =>
            {
                _filterText = evt.newValue ?? "";
                ApplyFilter();
            });
            bar.Add(filterField);

            // The bulk-edit button sits right after the filter field, before the divider that
            // separates it from the time controls.
            bar.Add(BuildBulkEditButton());

            // Divider
            var divider = new VisualElement();
            divider.style.width  = 1; divider.style.height = 18;
            divider.style.backgroundColor = new StyleColor(P.Border);
            divider.style.marginLeft  = 14;
            divider.style.marginRight = 14;
            divider.style.flexShrink  = 0;
            bar.Add(divider);

            var timeLabel = new Label("T:");
            timeLabel.style.fontSize    = 11;
            timeLabel.style.color       = new StyleColor(P.TextSecondary);
            timeLabel.style.marginRight = 6;
            timeLabel.style.flexShrink  = 0;
            bar.Add(timeLabel);

            // The field starts with the current preview time as text. isDelayed false makes the
            // change callback fire on every keystroke rather than only on commit.
            _previewTimeField = new TextField { value = _currentPreviewTime.ToString("G0"), isDelayed = false };
            var previewField = _previewTimeField;
            previewField.style.width       = 70;
            previewField.style.fontSize    = 13;
            previewField.style.flexShrink  = 0;
            StyleInput(previewField);
            previewField.RegisterValueChangedCallback(evt =>
            {
                // Parsing uses the invariant culture, so "1.5" is read as 1.5. Unparsable text
                // such as "abc", or a half-typed value like "-", leaves _currentPreviewTime
                // unchanged.
                if (float.TryParse(evt.newValue,
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out float parsed))
                    _currentPreviewTime = parsed;
                // The refresh callbacks run even when parsing failed, so they redraw with the last
                // valid time. Null entries in the list are skipped.
                foreach (var cb in _previewRefreshCallbacks) cb?.Invoke();
            });
            bar.Add(previewField);

            var secLabel = new Label("s");
            secLabel.style.fontSize   = 11;
            secLabel.style.color      = new StyleColor(P.TextDim);
            secLabel.style.marginLeft = 4;
            bar.Add(secLabel);

            return bar;
        }

        // ── Module section (titled card containing field rows) ────────────
        VisualElement BuildModuleSection(string title, List<ValueOverride> overrides, int sectionIndex,
                                         DradeRa sourceBrain = null)
        {
            // The section index picks the accent colour, which is reused for the header bar, the
            // title, the count pill and the body border.
            var accent = P.ModuleAccent(sectionIndex);

            var outer = new VisualElement();
            outer.style.marginTop    = 12;
            outer.style.marginLeft   = 12;
            outer.style.marginRight  = 12;
            outer.style.marginBottom = 4;

            // ── Header ──
            var header = new VisualElement();
            header.style.flexDirection     = FlexDirection.Row;
            header.style.alignItems        = Align.Center;
            header.style.paddingLeft       = 10;
            header.style.paddingRight      = 12;
            header.style.paddingTop        = 7;
            header.style.paddingBottom     = 7;
            header.style.backgroundColor   = new StyleColor(P.BgSurface);
            header.style.borderTopLeftRadius  = 6;
            header.style.borderTopRightRadius = 6;
            // Left accent bar
            header.style.borderLeftWidth = 3;
            header.style.borderLeftColor = new StyleColor(accent);
            header.style.borderTopWidth  = 1;
            header.style.borderTopColor  = new StyleColor(P.Border);
            header.style.borderRightWidth = 1;
            header.style.borderRightColor = new StyleColor(P.Border);

            // Only the displayed title is uppercased; the title string passed in is left as it is.
            var titleLabel = new Label(title.ToUpper());
            titleLabel.style.flexGrow   = 1;
            titleLabel.style.fontSize   = 11;
            titleLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
            titleLabel.style.color      = new StyleColor(accent);
            header.Add(titleLabel);

            // This count is provisional. It is overwritten after the loop with the number of rows
            // actually rendered.
            var fieldCount = new Label(overrides.Count.ToString());
            fieldCount.style.fontSize = 9;
            fieldCount.style.color    = new StyleColor(P.TextDim);
            // The count pill is tinted with the accent colour at 12% opacity.
            fieldCount.style.backgroundColor = new StyleColor(new Color(accent.r, accent.g, accent.b, 0.12f));
            fieldCount.style.paddingLeft  = 6;
            fieldCount.style.paddingRight = 6;
            fieldCount.style.paddingTop   = 2;
            fieldCount.style.paddingBottom = 2;
            Radius(fieldCount, 8f);
            header.Add(fieldCount);

            outer.Add(header);

            // ── Body ──
            var body = new VisualElement();
            body.style.borderLeftWidth         = 3;
            // The body's left border uses the same accent at 22% opacity, continuing the header's
            // bar in a fainter shade.
            body.style.borderLeftColor         = new StyleColor(new Color(accent.r, accent.g, accent.b, 0.22f));
            body.style.borderBottomWidth       = 1;
            body.style.borderBottomColor       = new StyleColor(P.Border);
            body.style.borderRightWidth        = 1;
            body.style.borderRightColor        = new StyleColor(P.Border);
            body.style.borderBottomLeftRadius  = 6;
            body.style.borderBottomRightRadius = 6;
            // Hidden overflow clips the rows to the body's rounded bottom corners.
            body.style.overflow                = Overflow.Hidden;

            // Duplicate detection is scoped to this section; the same key can still appear in
            // another section.
            var seenKeys = new HashSet<string>();
            int rendered = 0;
            for (int i = 0; i < overrides.Count; i++)
            {
                // The key is firestoreKey when it is non-empty, otherwise fieldName.
                string key = !string.IsNullOrEmpty(overrides[i].firestoreKey)
                    ? overrides[i].firestoreKey
                    : overrides[i].fieldName;
                // For example, two overrides that both have firestoreKey "speed" produce one row;
                // the first one wins.
                if (!seenKeys.Add(key)) continue; // deduplicate by stable key within this section
                rendered++;
                // The row receives the original list index i rather than the rendered count, so it
                // still refers to the right entry in overrides when earlier duplicates were
                // skipped.
                var row = BuildFieldRow(overrides[i], i, sourceBrain);
                body.Add(row);
                // Each row is registered in the shared _allFieldRows list together with its
                // section container and its lowercased key. The list keeps growing across every
                // section built.
                _allFieldRows.Add((row, outer, key.ToLowerInvariant()));
            }

            // For example, 5 overrides containing one duplicate key show a count of 4.
            fieldCount.text = rendered.ToString();
            outer.Add(body);
            return outer;
        }
    }
}
