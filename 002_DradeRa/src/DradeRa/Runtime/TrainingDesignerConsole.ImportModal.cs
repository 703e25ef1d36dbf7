/*
 * Builds the import dialog and turns imported source values into field configurations.
 * ApplySourceToConfig writes a SourceValue into a FieldDesignConfig in one of three ways: as a log
 * curve, as exact per-level figures, or as one constant. ConfigSummary, SourceSummary and
 * NormalizeNumber format values as short text for the dialog. BuildImportModal creates the overlay
 * shell. ImportRow, ImportCell and ImportSectionHeader lay out its rows. BuildMappingRow binds one
 * dropdown to a FieldChoice, which it changes in place as the user picks a source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        /// <summary>
        /// Exactly one branch writes cfg, and each ends with isConstant matching what it wrote. An
        /// explicit curve wins only for numeric fields. Otherwise a numeric row whose levels differ
        /// is kept per level. Anything else collapses to one shared string.
        /// </summary>
        private static void ApplySourceToConfig(FieldDesignConfig cfg, SourceValue sv, bool numeric)
        {
            if (numeric && sv.HasLog)
            {
                cfg.isConstant = false;
                cfg.initial = sv.initial.Value;
                cfg.scaling = sv.scaling ?? 0f;
                // Log10(10) is 1, so a curve with no constant puts L1 at time 1 exactly on initial
                // (see EvalLog).
                cfg.logConstant = sv.logConstant ?? Mathf.Log10(10f);
                return;
            }

            // Despite its name, distinct holds the non-null level strings in order, duplicates
            // kept. Only the Distinct() call below deduplicates, so real means at least two
            // different values.
            var distinct = sv.levels.Where(v => v != null).ToList();
            var real = distinct.Distinct().Count() > 1;

            // a differing all-numeric row becomes real per-level figures (L1-L10),
            // with curve parameters fitted from them
            if (numeric && real && distinct.All(v => float.TryParse(v,
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out _)))
            {
                // Expects levels to hold at least ten entries and levelValues at least ten slots.
                // Null levels become empty strings rather than failing.
                var exact = sv.levels.ToArray();
                for (var i = 0; i < 10; i++) cfg.levelValues[i] = exact[i] ?? "";
                cfg.constantValue = distinct[0];
                // The curve parameters are fitted from the same exact strings, so the per-level
                // figures and the curve describe the same data.
                FitLogParamsFromLevelValues(cfg, exact);
                cfg.isConstant = false;
                return;
            }

            // constant: the verbatim flat string (so formatting survives)
            // else any real level's value, else an imported-but-unused curve's L1
            var shared = sv.survivalFlat
                         ?? distinct.FirstOrDefault()
                         ?? (sv.HasLog
                             ? sv.initial.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                             : "");
            // Every level slot gets the same string, so reading a level later agrees with
            // constantValue. An empty source leaves all ten as "".
            cfg.isConstant = true;
            cfg.constantValue = shared;
            for (var i = 0; i < 10; i++) cfg.levelValues[i] = shared;
        }
        
        /// <summary>
        /// Constants and non-numeric kinds show their single value. Curves show their values at the
        /// first and last snapshot times, so _snapshotTimes must not be empty.
        /// </summary>
        private string ConfigSummary(FieldDesignConfig cfg)
        {
            if (cfg == null) return "—";
            if (cfg.isConstant || cfg.kind != ValueKind.Numeric)
                return NormalizeNumber(cfg.constantValue);
            var first = EvalLog(cfg, _snapshotTimes[0]);
            var last = EvalLog(cfg, _snapshotTimes[_snapshotTimes.Length - 1]);
            return "log " + first.ToString("G4", System.Globalization.CultureInfo.InvariantCulture)
                   + " → " + last.ToString("G4", System.Globalization.CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Shifting time by 9 makes time 1 land on log10(10) = 1, and Max clamps earlier times to
        /// 1. For example, initial 5, scaling 2, logConstant 1: time 1 gives 5 + 2·(1 − 1) = 5, and
        /// time 91 gives 5 + 2·(log10(100) − 1) = 7.
        /// </summary>
        private static float EvalLog(FieldDesignConfig cfg, float time)
        {
            return cfg.initial + cfg.scaling * (Mathf.Log10(Mathf.Max(1f, time) + 9f) - cfg.logConstant);
        }
        
        /// <summary>
        /// Invariant culture is tried first so "1.50" reads as 1.5. Current culture is the
        /// fallback, so "1,5" under a comma-decimal locale also reads as 1.5. Either way the output
        /// is "1.5", written with the invariant culture. Text that is not a number is returned
        /// unchanged.
        /// </summary>
        private static string NormalizeNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) return "—";
            if (float.TryParse(value, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out var n) ||
                float.TryParse(value, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.CurrentCulture, out n))
                return n.ToString("G6", System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }

        private static string SourceSummary(SourceValue sv)
        {
            if (sv == null) return "";
            // The fallback constant of 1 here agrees with Log10(10) in ApplySourceToConfig.
            if (sv.HasLog)
                return "log  i=" + sv.initial.Value.ToString("G4", System.Globalization.CultureInfo.InvariantCulture)
                       + "  s=" + (sv.scaling ?? 0f).ToString("G4", System.Globalization.CultureInfo.InvariantCulture)
                       + "  c=" + (sv.logConstant ?? 1f).ToString("G4", System.Globalization.CultureInfo.InvariantCulture);
            // The range uses the first and last non-null values. This mirrors the "real" test in
            // ApplySourceToConfig, so the summary and the applied result pick the same case.
            var distinct = sv.levels.Where(v => v != null).ToList();
            if (distinct.Distinct().Count() > 1)
                return "L1 " + distinct.First() + "  …  L10 " + distinct.Last();
            // Same precedence as the constant branch of ApplySourceToConfig: the verbatim flat
            // string, then the first level.
            return sv.survivalFlat ?? distinct.FirstOrDefault() ?? "";
        }
        
        private VisualElement BuildImportModal(string title, string subtitle,
            out VisualElement card, out ScrollView body, out VisualElement footer)
        {
            // Removing any existing overlay by name keeps at most one import dialog under _root.
            // Calling this again replaces the old dialog instead of stacking a second one.
            _root.Q("import-modal")?.RemoveFromHierarchy();

            var overlay = new VisualElement { name = "import-modal" };
            overlay.style.position = Position.Absolute;
            overlay.style.top = overlay.style.left = overlay.style.right = overlay.style.bottom = 0;
            overlay.style.backgroundColor = new StyleColor(new Color(0f, 0f, 0f, 0.72f));
            overlay.style.alignItems = Align.Center;
            overlay.style.justifyContent = Justify.Center;
            // With Position picking, the dimmed full-screen overlay takes clicks itself, so the UI
            // behind it cannot be used while the dialog is open.
            overlay.pickingMode = PickingMode.Position;
            _root.Add(overlay);

            card = new VisualElement();
            card.style.width = new StyleLength(new Length(88, LengthUnit.Percent));
            card.style.height = new StyleLength(new Length(84, LengthUnit.Percent));
            card.style.flexDirection = FlexDirection.Column;
            card.style.backgroundColor = new StyleColor(P.BgSurface);
            ApplyBorder(card, P.BorderStrong);
            Radius(card, 8);
            overlay.Add(card);

            var head = new VisualElement();
            head.style.flexDirection = FlexDirection.Row;
            head.style.alignItems = Align.Center;
            head.style.paddingLeft = 20;
            head.style.paddingRight = 20;
            head.style.paddingTop = 14;
            head.style.paddingBottom = 14;
            head.style.borderBottomWidth = 1;
            head.style.borderBottomColor = new StyleColor(P.Border);
            card.Add(head);

            var titleLbl = new Label(title);
            titleLbl.style.fontSize = 13;
            titleLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
            titleLbl.style.color = new StyleColor(P.TextPrimary);
            titleLbl.style.flexGrow = 1;
            head.Add(titleLbl);

            var sub = new Label(subtitle);
            sub.style.fontSize = 11;
            sub.style.color = new StyleColor(P.Accent);
            head.Add(sub);

            // The body is the only part that grows and scrolls, so the header and footer stay
            // visible however many rows the caller adds.
            body = new ScrollView(ScrollViewMode.Vertical);
            body.style.flexGrow = 1;
            body.mouseWheelScrollSize = 200;
            StyleScrollView(body);
            card.Add(body);

            footer = new VisualElement();
            footer.style.flexDirection = FlexDirection.Row;
            footer.style.alignItems = Align.Center;
            footer.style.paddingLeft = 20;
            footer.style.paddingRight = 20;
            footer.style.paddingTop = 10;
            footer.style.paddingBottom = 10;
            footer.style.borderTopWidth = 1;
            footer.style.borderTopColor = new StyleColor(P.Border);
            footer.style.backgroundColor = new StyleColor(P.BgToolbar);
            card.Add(footer);

            // Callers fill card, body and footer through the out parameters. Removing the returned
            // overlay closes the whole dialog.
            return overlay;
        }
        
        private static VisualElement ImportRow(int index)
        {
            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.alignItems = Align.Center;
            row.style.paddingLeft = 12;
            row.style.paddingRight = 12;
            row.style.paddingTop = 4;
            row.style.paddingBottom = 4;
            // Odd indexes get the alternate background, so rows alternate in shade when callers
            // pass consecutive indexes.
            row.style.backgroundColor = new StyleColor(index % 2 == 1 ? P.BgRowAlt : P.BgRow);
            row.style.borderBottomWidth = 1;
            row.style.borderBottomColor = new StyleColor(P.Border);
            return row;
        }

        private static Label ImportCell(string text, float width, Color color, int fontSize = 11)
        {
            var lbl = new Label(text);
            lbl.style.fontSize = fontSize;
            lbl.style.color = new StyleColor(color);
            lbl.style.overflow = Overflow.Hidden;
            lbl.style.whiteSpace = WhiteSpace.Normal;
            lbl.style.paddingRight = 8;
            // A positive width fixes the column and forbids shrinking, which keeps columns aligned
            // across rows. Zero or negative makes the cell take the leftover space.
            if (width > 0)
            {
                lbl.style.width = width;
                lbl.style.flexShrink = 0;
            }
            else
            {
                lbl.style.flexGrow = 1;
                lbl.style.flexShrink = 1;
                // A zero minimum width lets the flexible cell shrink below its text width, so long
                // text wraps instead of pushing the row wider.
                lbl.style.minWidth = 0;
            }

            return lbl;
        }

        private static VisualElement ImportSectionHeader(string text, Color color)
        {
            var sec = new VisualElement();
            sec.style.flexDirection = FlexDirection.Row;
            sec.style.alignItems = Align.Center;
            sec.style.paddingLeft = 12;
            sec.style.paddingRight = 12;
            sec.style.paddingTop = 6;
            sec.style.paddingBottom = 6;
            sec.style.marginTop = 6;
            sec.style.backgroundColor = new StyleColor(P.BgToolbar);
            sec.style.borderTopWidth = 1;
            sec.style.borderTopColor = new StyleColor(P.BorderStrong);
            sec.style.borderBottomWidth = 1;
            sec.style.borderBottomColor = new StyleColor(P.Border);
            var secLbl = new Label(text);
            secLbl.style.fontSize = 10;
            secLbl.style.unityFontStyleAndWeight = FontStyle.Bold;
            secLbl.style.color = new StyleColor(color);
            secLbl.style.marginRight = 10;
            sec.Add(secLbl);

            return sec;
        }

        private static string ConfidenceLabel(MatchConfidence confidence)
        {
            // MatchConfidence.None and any other value not listed fall to "unmatched".
            switch (confidence)
            {
                case MatchConfidence.Remembered: return "saved";
                case MatchConfidence.Exact: return "exact";
                case MatchConfidence.Leaf: return "same key";
                case MatchConfidence.Normalized: return "similar name";
                case MatchConfidence.Fuzzy: return "guess — check";
                case MatchConfidence.Manual: return "manual";
                default: return "unmatched";
            }
        }

        private static Color ConfidenceColor(MatchConfidence confidence)
        {
            switch (confidence)
            {
                // The three strongest match kinds share the success colour. The weaker ones step
                // down through accent and warning, and manual choices and unmatched ones use
                // neutral text colours.
                case MatchConfidence.Remembered:
                case MatchConfidence.Exact:
                case MatchConfidence.Leaf:
                    return P.Success;
                case MatchConfidence.Normalized:
                    return P.Accent;
                case MatchConfidence.Fuzzy:
                    return P.Warning;
                case MatchConfidence.Manual:
                    return P.TextSecondary;
                default:
                    return P.TextDim;
            }
        }

        private static void SetConfidenceBadge(Label badge, MatchConfidence confidence)
        {
            badge.text = ConfidenceLabel(confidence);
            badge.style.color = new StyleColor(ConfidenceColor(confidence));
        }
        
        private VisualElement BuildMappingRow(
            string targetLabel, FieldChoice choice,
            List<string> choices, Func<string, string> preview, int index)
        {
            var row = ImportRow(index);

            // fixed column positions so the status dot, dropdown, preview start
            // lined up regardless of target-label length
            row.Add(ImportCell(targetLabel, EnumPickerListHeight, P.TextPrimary, 11));

            row.Add(ImportCell("←", 22f, P.TextDim, 11));

            // A sourcePath that is not among the current choices would give IndexOf −1. The row
            // then falls back to index 0 and clears the choice, so no stale path survives into the
            // result.
            var selected = choice.sourcePath == null ? 0 : choices.IndexOf(choice.sourcePath);
            if (selected < 0)
            {
                selected = 0;
                choice.sourcePath = null;
                choice.confidence = MatchConfidence.None;
            }

            var dropdown = new DropdownField(choices, selected);
            dropdown.style.width = 280;
            dropdown.style.flexShrink = 0;
            StyleDropdown(dropdown);
            row.Add(dropdown);

            // The 9-point cell serves as the status badge. Keeping the reference lets the change
            // callback recolour it.
            var badge = ImportCell("", 96f, P.TextDim, 9);
            badge.style.unityFontStyleAndWeight = FontStyle.Bold;
            badge.style.paddingLeft = 8;
            SetConfidenceBadge(badge, choice.confidence);
            row.Add(badge);

            // Passing −1 makes the preview the flexible column, filling whatever width the fixed
            // columns leave.
            var previewLbl = ImportCell(preview(choice.sourcePath), -1f, P.TextSecondary, 10);
            row.Add(previewLbl);

            dropdown.RegisterValueChangedCallback(evt =>
            {
                // The choice object is changed in place, so the caller sees the user's picks
                // without any return value. The skip entry maps back to null, and any pick, even
                // one that reselects the suggested source, is marked Manual.
                choice.sourcePath = evt.newValue == SKIP_CHOICE ? null : evt.newValue;
                choice.confidence = MatchConfidence.Manual;
                SetConfidenceBadge(badge, choice.confidence);
                previewLbl.text = preview(choice.sourcePath);
            });
            return row;
        }

    }
}
