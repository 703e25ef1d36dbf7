using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace DebugTools.GenerationTarget
{
    /// <summary>
    /// Bar plot of one row over the generated levels: each level's new value as a bar, with the
    /// stored value beside it, and the target level marked.
    /// </summary>
    public sealed class GenerationTargetGraph : VisualElement
    {
        static readonly Color NewColor = new Color(0.30f, 0.58f, 1.00f);
        static readonly Color StoredColor = new Color(0.46f, 0.50f, 0.58f);
        static readonly Color TargetColor = new Color(0.95f, 0.72f, 0.22f);
        static readonly Color TextColor = new Color(0.55f, 0.60f, 0.70f);

        public GenerationTargetGraph()
        {
            style.flexDirection = FlexDirection.Column;
            style.paddingLeft = 6f;
            style.paddingRight = 6f;
            style.paddingTop = 4f;
            style.paddingBottom = 4f;
        }

        public void Show(GenerationTargetDraft draft, GenerationTargetRow row, int maxLevel)
        {
            Clear();
            if (draft == null || row == null)
            {
                Add(Caption("Select a row to plot it."));
                return;
            }

            int first = GeneratedLevelCalculator.LAST_AUTHORED_LEVEL;
            int last = Math.Max(first + 1, maxLevel);
            var levels = Enumerable.Range(first, last - first + 1).ToList();
            // Level 10 is authored: both series start from its value.
            var values = levels.Select(l => l == first ? row.level10 : GenerationTargetDraft.ValueAt(draft.Calculate(l), row.path)).ToList();
            var stored = levels.Select(l => l == first ? row.level10 : GenerationTargetDraft.ValueAt(draft.CalculateStored(l), row.path)).ToList();

            var all = values.Concat(stored).Where(v => v.HasValue).Select(v => Math.Abs(v.Value)).ToList();
            double top = all.Count > 0 ? all.Max() : 0d;

            Add(Caption($"{row.path}   L{first}–L{last}   peak {GenerationTargetDraft.Format(top)}   target level {draft.targetLevel}"));

            var plot = new VisualElement();
            plot.style.flexGrow = 1;
            plot.style.flexDirection = FlexDirection.Row;
            plot.style.alignItems = Align.FlexEnd;
            Add(plot);

            for (int i = 0; i < levels.Count; i++)
            {
                var column = new VisualElement();
                column.style.flexGrow = 1;
                column.style.flexDirection = FlexDirection.Row;
                column.style.alignItems = Align.FlexEnd;
                column.style.height = new Length(100f, LengthUnit.Percent);
                if (levels[i] == draft.targetLevel)
                    column.style.backgroundColor = new StyleColor(new Color(TargetColor.r, TargetColor.g, TargetColor.b, 0.18f));
                column.tooltip = $"L{levels[i]}: {GenerationTargetDraft.Format(values[i])} (stored {GenerationTargetDraft.Format(stored[i])})";
                column.Add(Bar(values[i], top, NewColor));
                column.Add(Bar(stored[i], top, StoredColor));
                plot.Add(column);
            }
        }

        static VisualElement Bar(double? value, double top, Color color)
        {
            var bar = new VisualElement();
            bar.style.flexGrow = 1;
            float height = value.HasValue && top > 0 ? (float)(Math.Abs(value.Value) / top * 100d) : 0f;
            bar.style.height = new Length(height, LengthUnit.Percent);
            bar.style.backgroundColor = new StyleColor(color);
            return bar;
        }

        static Label Caption(string text)
        {
            var label = new Label(text);
            label.style.fontSize = 10;
            label.style.color = new StyleColor(TextColor);
            return label;
        }
    }
}
