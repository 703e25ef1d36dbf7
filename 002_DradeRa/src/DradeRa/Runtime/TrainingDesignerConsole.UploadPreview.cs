/*
 * Builds and shows a modal that previews an upload before it runs. It first checks that a training
 * key is selected and that `ComputeUploadEntries` returns rows. It then puts a full-screen
 * backdrop over `_root` with a box inside: a header with count badges, a scrollable table with one
 * column per level for the ten entries of `_snapshotTimes`, and a footer. The table lists the
 * computed entries first, then each collection's fields from `_collectionData`, valued through
 * `_fieldConfigs`, then the rows from `AddPendingDeleteRows`. The Upload button closes the modal
 * and hands the same entry list and the typed note to `UploadToFirestoreAsync`.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        void ShowUploadPreview() {
            // Both guards report through `SetStatus` and return before any UI exists, so a failed
            // check leaves the screen unchanged.
            if (string.IsNullOrEmpty(_selectedTrainingKey)) { SetStatus("✕  No training key selected", P.Danger); return; }
            var entries = ComputeUploadEntries();
            if (entries.Count == 0) { SetStatus("✕  Nothing to upload — load data first", P.Warning); return; }
            // Any earlier preview is found by its element name and removed first, so calling this
            // twice leaves a single modal rather than two stacked ones.
            _root.Q("upload-modal")?.RemoveFromHierarchy();
            var backdrop = new VisualElement { name = "upload-modal" };
            backdrop.style.position = Position.Absolute;
            backdrop.style.top = backdrop.style.left = backdrop.style.right = backdrop.style.bottom = 0;
            backdrop.style.backgroundColor = new StyleColor(new Color(0, 0, 0, 0.72f));
            backdrop.style.alignItems = Align.Center;
            backdrop.style.justifyContent = Justify.Center;
            // The backdrop covers the whole root and is pickable, so pointer clicks land on it
            // instead of on the console underneath while the modal is open.
            backdrop.pickingMode = PickingMode.Position;
            _root.Add(backdrop);
            var box = new VisualElement();
            box.style.width = new StyleLength(new Length(86, LengthUnit.Percent));
            box.style.maxHeight = new StyleLength(new Length(78, LengthUnit.Percent));
            box.style.flexDirection = FlexDirection.Column;
            box.style.backgroundColor = new StyleColor(P.BgSurface);
            ApplyBorder(box, P.BorderStrong);
            Radius(box, 8); backdrop.Add(box);
            var head = new VisualElement();
            head.style.flexDirection = FlexDirection.Row; head.style.alignItems = Align.Center;
            head.style.paddingLeft = head.style.paddingRight = 20;
            head.style.paddingTop = head.style.paddingBottom = 14;
            head.style.borderBottomWidth = 1;
            head.style.borderBottomColor = new StyleColor(P.Border); box.Add(head);
            var t1 = new Label("UPLOAD PREVIEW");
            t1.style.fontSize = 13;
            t1.style.unityFontStyleAndWeight = FontStyle.Bold;
            t1.style.color = new StyleColor(P.TextPrimary);
            t1.style.flexGrow = 1;
            head.Add(t1);
            // The header names both targets: the base key and the same key with `_SURVIVAL`
            // appended.
            var path = new Label("→  " + BaseTrainingKey + "  +  " + BaseTrainingKey + "_SURVIVAL");
            path.style.fontSize = 11;
            path.style.color = new StyleColor(P.Accent);
            path.style.marginRight = 20;
            head.Add(path);
            // Scope counts are tallied separately, and each badge is added only when its count is
            // non-zero; the total badge always appears.
            int nT = entries.Count(e => e.scope == KeyScope.TrainingOnly);
            int nS = entries.Count(e => e.scope == KeyScope.SurvivalOnly);
            int nB = entries.Count(e => e.scope == KeyScope.Shared);
            head.Add(ModalBadge($"{entries.Count} fields", P.Accent));
            if (nB > 0) head.Add(ModalBadge($"{nB} shared", new Color(0.45f,0.60f,0.90f)));
            if (nT > 0) head.Add(ModalBadge($"{nT} trn", new Color(0.35f,0.75f,0.42f)));
            if (nS > 0) head.Add(ModalBadge($"{nS} srv", new Color(0.92f,0.62f,0.22f)));
            // "Log" means a non-constant numeric config, matching `isLog` in the row loop; every
            // other entry counts as fixed, so the two badges always sum to the total.
            int nLog = entries.Count(e => !e.config.isConstant && e.config.kind == ValueKind.Numeric);
            int nFixed = entries.Count - nLog;
            if (nLog > 0) head.Add(ModalBadge($"{nLog} log", P.Success));
            if (nFixed > 0) head.Add(ModalBadge($"{nFixed} fixed", P.TextSecondary));
            // The scroll view scrolls both ways, and the content's minimum width stops the
            // fixed-width columns from being squeezed, so a narrow box gets a horizontal scrollbar
            // instead.
            var outer = new ScrollView(ScrollViewMode.VerticalAndHorizontal) { style = { flexGrow = 1 }, mouseWheelScrollSize = 80f };
            StyleScrollView(outer); box.Add(outer);
            var content = new VisualElement();
            content.style.flexDirection = FlexDirection.Column;
            content.style.minWidth = 1018;
            outer.Add(content);
            var hdr = new VisualElement();
            hdr.style.flexDirection = FlexDirection.Row;
            hdr.style.alignItems = Align.Center;
            hdr.style.paddingLeft = 12; hdr.style.paddingRight = 12;
            hdr.style.paddingTop = 6; hdr.style.paddingBottom = 6;
            hdr.style.backgroundColor = new StyleColor(P.BgToolbar);
            hdr.style.borderBottomWidth = 1;
            hdr.style.borderBottomColor = new StyleColor(P.Border);
            var fCol = new Label("Field"); fCol.style.width = 190;
            fCol.style.fontSize = 10; fCol.style.unityFontStyleAndWeight = FontStyle.Bold;
            fCol.style.color = new StyleColor(P.TextDim); hdr.Add(fCol);
            var scCol = new Label("Scope"); scCol.style.width = 36;
            scCol.style.fontSize = 10; scCol.style.unityFontStyleAndWeight = FontStyle.Bold;
            scCol.style.color = new StyleColor(P.TextDim); hdr.Add(scCol);
            var tyCol = new Label("Mode"); tyCol.style.width = 52;
            tyCol.style.fontSize = 10; tyCol.style.unityFontStyleAndWeight = FontStyle.Bold;
            tyCol.style.color = new StyleColor(P.TextDim); hdr.Add(tyCol);
            // Both this header loop and the value loops read ten indices, so `_snapshotTimes` and
            // each entry's `computed` array need at least ten elements.
            for (int lv = 0; lv < 10; lv++) {
                // Whole-second times print without decimals and others with three significant
                // digits, e.g. 30 gives "30", 2.5 gives "2.5" and 12.345 gives "12.3".
                string t = _snapshotTimes[lv] % 1f == 0f ? ((int)_snapshotTimes[lv]).ToString() : _snapshotTimes[lv].ToString("G3");
                var hc = new Label($"L{lv+1}\n{t}s");
                hc.style.width = 72; hc.style.fontSize = 9;
                hc.style.unityFontStyleAndWeight = FontStyle.Bold;
                hc.style.color = new StyleColor(P.TextDim);
                hc.style.unityTextAlign = TextAnchor.MiddleCenter;
                hc.style.whiteSpace = WhiteSpace.Normal;
                hdr.Add(hc);
            }
            content.Add(hdr);
            for (int ri = 0; ri < entries.Count; ri++) {
                var e = entries[ri];
                bool isLog = !e.config.isConstant && e.config.kind == ValueKind.Numeric;
                // Alternate row backgrounds use the row index within the computed entries only;
                // collection rows keep their own counter.
                bool alt = ri % 2 == 1;
                var row = new VisualElement();
                row.style.flexDirection = FlexDirection.Row;
                row.style.alignItems = Align.Center;
                row.style.paddingLeft = 12; row.style.paddingRight = 12;
                row.style.paddingTop = 5; row.style.paddingBottom = 5;
                row.style.backgroundColor = new StyleColor(alt ? P.BgRowAlt : P.BgRow);
                row.style.borderBottomWidth = 1;
                row.style.borderBottomColor = new StyleColor(P.Border);
                // When the entry has a bucket it is prefixed with a dot, e.g. bucket "stats" and
                // name "hp" show as "stats.hp"; the tooltip carries the full text because the
                // label clips overflow.
                string displayName = string.IsNullOrEmpty(e.firestoreBucket) ? e.displayName : e.firestoreBucket + "." + e.displayName;
                var nameL = new Label(displayName);
                nameL.style.width = 190; nameL.style.fontSize = 11;
                nameL.style.color = new StyleColor(P.TextPrimary);
                nameL.style.overflow = Overflow.Hidden;
                nameL.tooltip = displayName;
                row.Add(nameL);
                // Any scope other than training-only or survival-only falls to the shared label
                // and colour, the same colours the header badges use.
                var (scopeLabel, scopeColor) = e.scope switch {
                    KeyScope.TrainingOnly => ("TRN", new Color(0.35f,0.75f,0.42f)),
                    KeyScope.SurvivalOnly => ("SRV", new Color(0.92f,0.62f,0.22f)),
                    _                    => ("SHR", new Color(0.45f,0.60f,0.90f)),
                };
                var scL = new Label(scopeLabel); scL.style.width = 36;
                scL.style.fontSize = 8; scL.style.unityFontStyleAndWeight = FontStyle.Bold;
                scL.style.color = new StyleColor(scopeColor); row.Add(scL);
                var lLabel = new Label(isLog ? "Log" : "Fixed");
                lLabel.style.width = 52; lLabel.style.fontSize = 9;
                lLabel.style.unityFontStyleAndWeight = FontStyle.Bold;
                lLabel.style.color = new StyleColor(isLog ? P.Accent : P.TextDim);
                row.Add(lLabel);
                bool isSurvField = e.scope == KeyScope.SurvivalOnly;
                for (int lv = 0; lv < 10; lv++) {
                    // Survival-only fields show a value only in the first level column; the other
                    // nine get a dash placeholder of the same width so the columns stay aligned.
                    if (isSurvField && lv > 0) {
                        var dl = new Label("—");
                        dl.style.width = 72; dl.style.fontSize = 10;
                        dl.style.unityTextAlign = TextAnchor.MiddleRight;
                        dl.style.color = new StyleColor(P.TextDim);
                        dl.style.paddingRight = 8; row.Add(dl);
                        continue;
                    }
                    float v = e.computed[lv];
                    // A cell is highlighted only for log fields whose level value differs from the
                    // level-1 value by more than 0.0001, so a flat curve stays in the plain
                    // colour.
                    bool changed = isLog && !isSurvField && Math.Abs(v - e.computed[0]) > 0.0001f;
                    // Non-numeric entries show `constantValue` in every level column and ignore
                    // `computed`.
                    var vl = new Label(e.config.kind == ValueKind.Numeric
                        ? v.ToString("G5")
                        : e.config.constantValue);
                    vl.style.width = 72; vl.style.fontSize = 10;
                    vl.style.unityTextAlign = TextAnchor.MiddleRight;
                    vl.style.color = new StyleColor(changed ? P.Success : P.TextSecondary);
                    vl.style.paddingRight = 8; row.Add(vl);
                }
                content.Add(row);
            }
            foreach (var kv in _collectionData) {
                var groupRow = new VisualElement();
                groupRow.style.paddingLeft = 12; groupRow.style.paddingTop = 5; groupRow.style.paddingBottom = 5;
                groupRow.style.backgroundColor = new StyleColor(P.BgSurface);
                groupRow.style.borderTopWidth = 1; groupRow.style.borderTopColor = new StyleColor(P.BorderStrong);
                groupRow.style.borderBottomWidth = 1; groupRow.style.borderBottomColor = new StyleColor(P.Border);
                var gl = new Label($"↳  {kv.Key}  (collection)");
                gl.style.fontSize = 10; gl.style.unityFontStyleAndWeight = FontStyle.Bold;
                gl.style.color = new StyleColor(P.TextSecondary);
                groupRow.Add(gl); content.Add(groupRow);
                // `ei` restarts for each collection and only advances for rows actually drawn, so
                // entries skipped as pending deletes do not break the alternating colours.
                int ei = 0;
                foreach (var entry in kv.Value) {
                    if (IsPendingDelete(kv.Key, entry.Key)) continue;
                    foreach (var field in entry.Value) {
                        string fieldKey = $"{kv.Key}.{entry.Key}.{field.Key}";
                        // When no config exists for the dotted key, `fc` is null and `isNum` is
                        // false; the null check in the fixed branch relies on this.
                        bool isNum = _fieldConfigs.TryGetValue(fieldKey, out var fc) && !fc.isConstant && fc.kind == ValueKind.Numeric;
                        bool alt = (ei++) % 2 == 1;
                        var row = new VisualElement();
                        row.style.flexDirection = FlexDirection.Row;
                        row.style.alignItems = Align.Center;
                        row.style.paddingLeft = 12; row.style.paddingRight = 12;
                        row.style.paddingTop = 5; row.style.paddingBottom = 5;
                        row.style.backgroundColor = new StyleColor(alt ? P.BgRowAlt : P.BgRow);
                        row.style.borderBottomWidth = 1;
                        row.style.borderBottomColor = new StyleColor(P.Border);
                        var dl = new Label($"{entry.Key}.{field.Key}");
                        dl.style.width = 190; dl.style.fontSize = 11;
                        dl.style.color = new StyleColor(P.TextPrimary);
                        dl.style.overflow = Overflow.Hidden;
                        dl.tooltip = fieldKey;
                        row.Add(dl);
                        var tag = new Label("COL"); tag.style.width = 36;
                        tag.style.fontSize = 8; tag.style.unityFontStyleAndWeight = FontStyle.Bold;
                        tag.style.color = new StyleColor(P.TextDim); row.Add(tag);
                        var lL = new Label(isNum ? "Log" : "Fixed"); lL.style.width = 52;
                        lL.style.fontSize = 9; lL.style.unityFontStyleAndWeight = FontStyle.Bold;
                        lL.style.color = new StyleColor(isNum ? P.Accent : P.TextDim); row.Add(lL);
                        for (int lv = 0; lv < 10; lv++) {
                            string val;
                            if (isNum) {
                                // Times below one second are clamped to one, so the log argument
                                // is at least 10. With initial 5, scaling 2 and logConstant 1, a
                                // time of 0 gives t=1 and 5+2·(log10(10)−1)=5, while a time of 91
                                // gives 5+2·(log10(100)−1)=7.
                                float t = Mathf.Max(1f, _snapshotTimes[lv]);
                                double fv = fc.initial + fc.scaling * (Mathf.Log10(t + 9f) - fc.logConstant);
                                // Integer fields round half away from zero, so 2.5 shows as 3 and
                                // −2.5 as −3; other values use five significant digits.
                                val = fc.isIntField ? ((long)System.Math.Round(fv, MidpointRounding.AwayFromZero)).ToString() : fv.ToString("G5");
                            } else {
                                // Fixed collection values are parsed with the invariant culture so
                                // "1.5" reads the same under any locale; text that does not parse
                                // is shown unchanged.
                                if (float.TryParse(field.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float bv))
                                    val = fc != null && fc.isIntField ? ((long)System.Math.Round(bv, MidpointRounding.AwayFromZero)).ToString() : bv.ToString("G5");
                                else val = field.Value;
                            }
                            var vl = new Label(val); vl.style.width = 72; vl.style.fontSize = 10;
                            vl.style.unityTextAlign = TextAnchor.MiddleRight;
                            // Here every level column after the first is highlighted for numeric
                            // fields, whether or not its value changed, unlike the comparison used
                            // for the computed entries.
                            vl.style.color = new StyleColor(isNum && lv > 0 ? P.Success : P.TextSecondary);
                            vl.style.paddingRight = 8; row.Add(vl);
                        }
                        content.Add(row);
                    }
                }
            }
            // Pending deletes are appended last, after all live collection rows.
            AddPendingDeleteRows(content);
            var footer = new VisualElement();
            footer.style.flexDirection = FlexDirection.Row;
            footer.style.alignItems = Align.Center;
            footer.style.paddingLeft = footer.style.paddingRight = 20;
            footer.style.paddingTop = footer.style.paddingBottom = 10;
            footer.style.borderTopWidth = 1;
            footer.style.borderTopColor = new StyleColor(P.Border);
            footer.style.backgroundColor = new StyleColor(P.BgToolbar);
            // The removal sentence is added only when `_pendingEntryDeletes` is non-empty, e.g.
            // "Removes 3 collection entries."
            var warn = new Label($"⚠  Overwrites all 10 level documents.{(_pendingEntryDeletes.Count > 0 ? $"  Removes {_pendingEntryDeletes.Count} collection entries." : "")}");
            warn.style.fontSize = 10;
            warn.style.color = new StyleColor(P.Warning);
            warn.style.flexGrow = 1; footer.Add(warn);
            var noteLbl = new Label("Note");
            noteLbl.style.fontSize = 10;
            noteLbl.style.color = new StyleColor(P.TextDim);
            noteLbl.style.marginRight = 6; footer.Add(noteLbl);
            // The note is read only when Upload is clicked, so the field needs no change handler.
            var noteField = new UnityEngine.UIElements.TextField { isDelayed = false };
            noteField.tooltip = "Optional. Saved with the local History snapshots of this upload.";
            noteField.style.width = 240; noteField.style.height = 24; noteField.style.marginRight = 8;
            StyleInput(noteField); footer.Add(noteField);
            // Cancel only detaches the backdrop; `entries` and any typed note are dropped with it.
            var cancel = new Button(() => { backdrop.RemoveFromHierarchy(); }) { text = "Cancel" };
            cancel.style.paddingLeft = 16; cancel.style.paddingRight = 16;
            cancel.style.paddingTop = 6; cancel.style.paddingBottom = 6;
            cancel.style.fontSize = 11;
            cancel.style.color = new StyleColor(P.TextSecondary);
            cancel.style.backgroundColor = new StyleColor(P.BgRow);
            cancel.style.marginRight = 8;
            Radius(cancel, 4); NoBorder(cancel); footer.Add(cancel);
            // The modal is removed before the upload starts, so the button cannot be clicked
            // twice. The returned task is discarded, so this handler does not wait for the upload
            // to finish.
            var upload = new Button(() => {
                backdrop.RemoveFromHierarchy();
                _ = UploadToFirestoreAsync(entries, noteField.value);
            }) { text = $"↑  Upload {entries.Count} fields" };
            upload.style.paddingLeft = 20; upload.style.paddingRight = 20;
            upload.style.paddingTop = 6; upload.style.paddingBottom = 6;
            upload.style.fontSize = 12;
            upload.style.unityFontStyleAndWeight = FontStyle.Bold;
            upload.style.color = new StyleColor(P.TextPrimary);
            upload.style.backgroundColor = new StyleColor(P.AccentDim);
            Radius(upload, 4); NoBorder(upload); footer.Add(upload);
            box.Add(footer);
        }
    }
}
