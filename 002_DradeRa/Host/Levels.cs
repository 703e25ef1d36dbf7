// Part of the host example: the level track (the game's LevelSelectorTrack with its slot, rail and badge views; blank
// art) that the results screen's progression track and the training detail panel's level selector hold, the results
// screen's level parts (ResultsProgressionTrack, the level moments' animations, the per-source level callbacks) and the
// scripted "play next level" / "play lower level" steps (G7).
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Levels
    {
        public static void DefinePrefabs()
        {
            DefinePrefab("LevelSelectorTrack", () => Track(null).gameObject);
        }

        // ---------------- the level track ----------------

        /// <summary>A level track under parent: the scrolling strip (its slot and rail templates, which the track copies
        /// for each level shown), the held and next rank badges, the arrows and the two chips. Blank art: the looks'
        /// sprites and the badges' art are empty.</summary>
        public static LevelSelectorTrack Track(Transform parent)
        {
            var track = Node<LevelSelectorTrack>("LevelSelectorTrack", parent);
            ((RectTransform)track.transform).sizeDelta = new Vector2(800f, 200f);
            var scroller = Node<LevelSelectorScroller>("Scroller", track.transform);
            ((RectTransform)scroller.transform).sizeDelta = new Vector2(560f, 200f);
            var content = (RectTransform)Node("Content", scroller.transform).transform;
            scroller.content = content;
            Set(track, "_scroller", scroller);
            Set(track, "_content", content);
            Set(track, "_slotTemplate", Slot(content));
            Set(track, "_railTemplate", Rail(content));
            Set(track, "_nextBadgeSlot", (RectTransform)Node("NextBadgeSpace", track.transform).transform);
            Set(track, "_heldBadge", Badge("HeldBadge", track.transform));
            Set(track, "_nextBadge", Badge("NextBadge", track.transform));
            foreach (string arrow in new[] { "_leftArrow", "_rightArrow" })
                Set(track, arrow, Node<Button>(arrow == "_leftArrow" ? "LeftArrow" : "RightArrow", track.transform, typeof(Image), typeof(LevelSelectorArrowNudge)));
            foreach (string chip in new[] { "_jumpChip", "_selectedChip" })
            {
                var button = Node<Button>(chip == "_jumpChip" ? "JumpChip" : "SelectedChip", track.transform, typeof(Image));
                Set(track, chip, button);
                Set(track, chip + "Text", Node<TextMeshProUGUI>("Text", button.transform));
            }
            return track;
        }

        /// <summary>The slot template: a circle with its two halo rings and level number, the rank badge it shows in the
        /// strip and the past-rank badge over it; a click selects its level.</summary>
        static LevelSelectorSlotView Slot(Transform content)
        {
            var slot = Node<LevelSelectorSlotView>("Slot", content, typeof(Image), typeof(Button), typeof(TooltipTrigger));
            ((RectTransform)slot.transform).sizeDelta = new Vector2(80f, 80f);
            var circle = Node<Image>("Circle", slot.transform);
            circle.rectTransform.sizeDelta = new Vector2(80f, 80f);
            Set(slot, "_button", slot.GetComponent<Button>());
            Set(slot, "_circle", circle);
            Set(slot, "_innerRing", Node<Image>("Ring", slot.transform));
            Set(slot, "_outerRing", Node<Image>("OuterRing", slot.transform));
            Set(slot, "_levelText", Node<TextMeshProUGUI>("Level", circle.transform));
            Set(slot, "_inTrackBadge", Badge("Badge", slot.transform));
            Set(slot, "_pastRankBadge", Badge("PastRankBadge", slot.transform));
            Set(slot, "_lockedTooltip", slot.GetComponent<TooltipTrigger>());
            return slot;
        }

        /// <summary>The rail template: the line between two levels and the progress fill of the highest level's score.</summary>
        static LevelSelectorRailView Rail(Transform content)
        {
            var rail = Node<LevelSelectorRailView>("Rail", content);
            ((RectTransform)rail.transform).sizeDelta = new Vector2(32f, 8f);
            Set(rail, "_line", Node<Image>("Line", rail.transform));
            var fill = Node<Image>("Fill", rail.transform);
            fill.type = Image.Type.Filled;
            Set(rail, "_progressFill", fill);
            return rail;
        }

        /// <summary>A rank badge: its visual (circle, and the wings of each size that BadgeVisual looks up by name), which
        /// the rank-up's BadgeEvolution plays on, its name and the level it is reached at.</summary>
        static LevelSelectorBadgeView Badge(string name, Transform parent)
        {
            var badge = Node<LevelSelectorBadgeView>(name, parent);
            var visual = Node<BadgeVisual>("Visual", badge.transform, typeof(BadgeEvolution));
            Transform circle = Node("Circle", visual.transform).transform;
            Node("Inner", circle, typeof(Image));
            Node("Outer", circle, typeof(Image), typeof(UIGradient));
            foreach (string side in new[] { "RightWing", "LeftWing" })
            {
                Transform wings = Node(side, visual.transform).transform;
                for (int size = 1; size <= 3; size++)
                {
                    Transform wing = Node(size.ToString(), wings).transform;
                    Node("Inner", wing, typeof(Image), typeof(UIGradient));
                    Node("Outer", wing, typeof(Image), typeof(UIGradient));
                }
            }
            Set(badge, "_visual", visual);
            Set(badge, "_nameText", Node<TextMeshProUGUI>("Name", badge.transform));
            Set(badge, "_levelText", Node<TextMeshProUGUI>("Level", badge.transform));
            return badge;
        }
    }
}
