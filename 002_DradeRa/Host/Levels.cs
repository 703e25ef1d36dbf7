// Part of the host example: the level track (the game's LevelSelectorTrack with its slot, rail and badge views; blank
// art) that the results screen's progression track and the training detail panel's level selector hold, the results
// screen's level parts (ResultsProgressionTrack, the level moments' animations, the per-source level callbacks) and the
// scripted "play next level" / "play lower level" steps.
using System;
using System.Linq;
using System.Reflection;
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
            // The rank-up moment makes its own overlay over the results canvas when the prefab leaves it empty.
            LeftEmpty.Add("RankUpAnimation._overlay");
            Flow.Visits["levels"] = VisitLevels;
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
            Set(visual.GetComponent<BadgeEvolution>(), "_visual", visual);
            Set(badge, "_nameText", Node<TextMeshProUGUI>("Name", badge.transform));
            Set(badge, "_levelText", Node<TextMeshProUGUI>("Level", badge.transform));
            return badge;
        }

        // ---------------- the results screen ----------------

        /// <summary>The results screen's level parts (the hook in Scenes' ResultsCanvas): the progression track, which
        /// waits for the score ring and plays the level moment on the level track, then shows the footer buttons; and on
        /// the canvas the level callback of each training source: the standard one's "play next level" and "play lower
        /// level" buttons (ResultsCanvas.OnPlaySelectedLevel), the weekly routine's level-changed popup (the general info
        /// popup with its "do not show again" toggle), and the routines' finalize button (back to the main menu).</summary>
        public static void AddToResults(ResultsCanvas results)
        {
            var progression = Node<ResultsProgressionTrack>("ProgressionTrack", results.transform, typeof(CanvasGroup),
                typeof(RankUpAnimation), typeof(LevelUnlockAnimation), typeof(ProgressAnimation));
            LevelSelectorTrack track = Track(progression.transform);
            Set(progression, "_track", track);
            Fill(results.trainingResultsDisplayer.gameObject);
            Set(progression, "_scoreDisplayer", results.trainingResultsDisplayer.resultsScoreDisplayer);
            Set(progression, "_canvasGroup", progression.GetComponent<CanvasGroup>());
            foreach (Component moment in new Component[] { progression.GetComponent<RankUpAnimation>(), progression.GetComponent<LevelUnlockAnimation>(), progression.GetComponent<ProgressAnimation>() })
                Set(moment, "_track", track);
            Set(results, "_progressionTrack", progression);

            var standard = results.gameObject.AddComponent<StandardTrainingResultsLevelCallback>();
            Set(standard, "_playNextLevelButton", LevelButton("PlayNextLevelButton", results, results.OnPlaySelectedLevel));
            Set(standard, "_playLowerLevelButton", LevelButton("PlayLowerLevelButton", results, results.OnPlaySelectedLevel));
            LocalizedTMP levelChanged = Frame.Localized("LevelChangedText", results.transform);
            levelChanged.gameObject.SetActive(false);
            Set(standard, "_levelChangedText", levelChanged);
            Button finalize = LevelButton("FinalizeRoutineButton", results, results.OnExit).GetComponent<Button>();
            var routine = results.gameObject.AddComponent<RoutineTrainingResultsLevelCallback>();
            Set(routine, "_levelChangedText", levelChanged);
            Set(routine, "popUpPrefab", Prefab("GeneralInfoPopUpType"));
            Set(routine, "_finalizeRoutineButton", finalize);
            Set(results.gameObject.AddComponent<EvaluationResultsLevelCallback>(), "_finalizedRoutineButton", finalize);
        }

        /// <summary>A button of the results screen that its level callback shows when it applies (hidden at first).</summary>
        static GameObject LevelButton(string name, ResultsCanvas results, UnityEngine.Events.UnityAction call)
        {
            var button = Node<Button>(name, results.transform, typeof(Image));
            OnClick(button, call);
            button.gameObject.SetActive(false);
            return button.gameObject;
        }

        // ---------------- what the results screen shows ----------------

        static LevelSelectorTrack TrackOf(ResultsCanvas results) => (LevelSelectorTrack)Get(Get(results, "_progressionTrack"), "_track");

        /// <summary>Prints each level moment the results screen's track plays, as it plays (the hook in Flow when the
        /// results screen opens, before its presentation starts).</summary>
        public static void Watch(ResultsCanvas results)
        {
            LevelSelectorTrack track = TrackOf(results);
            track.OnLevelUnlocked += (before, after) => Console.WriteLine(
                $"[host] level track: level unlock played (highest unlocked {before.highestUnlockedLevel} -> {after.highestUnlockedLevel})");
            track.OnRankUpStarted += (before, after) => Console.WriteLine(
                $"[host] level track: rank up played (highest unlocked {before.highestUnlockedLevel} -> {after.highestUnlockedLevel}, " +
                $"{track.Decider.Decide(before.highestUnlockedLevel).currentRank?.id} -> {track.Decider.Decide(after.highestUnlockedLevel).currentRank?.id})");
            track.OnProgressChanged += (before, after) => Console.WriteLine(
                $"[host] level track: progress played (best of level {after.highestUnlockedLevel} {before.highestLevelScore} -> {after.highestLevelScore})");
            track.OnSelectionMoved += (before, after) => Console.WriteLine(
                $"[host] level track: move played (selected level {before.selectedLevel} -> {after.selectedLevel})");
        }

        /// <summary>Waits for the results screen's presentation to end (the footer buttons take input), then prints the
        /// level track (its state, each slot's look, the rank badges) and what the source's level callback shows.</summary>
        public static bool ShowResults(ResultsCanvas results)
        {
            if (!Tools.ResultsButtonsReady()) return false;
            TrainingConfigData config = TrainingConfig.GetCurrentTrainingData();
            LevelSelectorTrack track = TrackOf(results);
            if (!track.gameObject.activeInHierarchy)
                Console.WriteLine($"[host] level track: hidden ({config.trainingTitle.trainingKey} from {config.trainingSource}: no level progression)");
            else
            {
                LevelSelectorState state = track.State;
                // When another level than the highest was played, the highest one's best is the player's entry on its
                // board (LeaderBoardClient, the results backend).
                TrainingProgressionOutcome outcome = results.ProgressionOutcome.Value;
                string best = outcome.completedLevel == outcome.previousHighestUnlockedLevel ? ""
                    : $" (level {outcome.previousHighestUnlockedLevel}'s best from its board on the results backend)";
                string slots = string.Join(", ", Enumerable.Range(1, 10).Select(track.GetSlotView).Where(v => v != null && v.Slot.IsLevel)
                    .Select(v => $"L{v.Slot.level} {v.Slot.look}"));
                Console.WriteLine($"[host] level track: selected {state.selectedLevel}, highest unlocked {state.highestUnlockedLevel}, " +
                                  $"best of the highest {state.highestLevelScore}{best}; slots {slots}; badges {track.HeldBadge.Rank?.id} held, " +
                                  $"{track.NextBadge.Rank?.id} next at level {track.Decision.nextRankLevel}");
            }
            var callback = (AResultsLevelCallback)typeof(ResultsCanvas).GetMethod("GetResultsLevelCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(results, null);
            string shown = string.Join(", ", new[] { "PlayNextLevelButton", "PlayLowerLevelButton", "LevelChangedText", "FinalizeRoutineButton" }
                .Select(n => Flow.Child(results.gameObject, n)).Where(o => o.activeSelf)
                .Select(o => o.TryGetComponent(out LocalizedTMP text) ? $"{o.name} ({text.key})" : o.name));
            Console.WriteLine($"[host] results level callback {callback.GetType().Name} ({config.trainingSource}, {TrainingConfig.TrainingsCount} in the training list): " +
                              $"{(shown.Length > 0 ? shown : "nothing shown")}; popup {(PopupsManager.instance.currentPopup is PopupParent p ? p.name : "none")}");
            return true;
        }

        // ---------------- playing the next and a lower level ----------------

        /// <summary>--visit levels, on from the default run's results screen (AIM_WARM_UP level 1 played to a score that
        /// unlocks level 2): Shift+Up, a forced level step, does nothing without permission 99 (with it, the step is presented); "play next level" loads
        /// level 2, played to a middling score: progress only, no next level offered; Retry, level 2 played to a low score:
        /// "play lower level" loads level 1, played well, whose track shows the best of level 2 from the results backend.
        /// Returns the last results screen (Flow's step 6 leaves it), or null.</summary>
        public static ResultsCanvas PlayOn(ResultsCanvas results)
        {
            if (TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey != TrainingKey.AIM_WARM_UP)
            {
                Flow.Fail("--visit levels plays on from AIM_WARM_UP's results screen");
                return null;
            }
            int? selected = results.ProgressionOutcome?.newSelectedLevel;
            FrameLoop.KeyDown(KeyCode.LeftShift);
            Flow.Press(KeyCode.UpArrow);
            FrameLoop.KeyUp(KeyCode.LeftShift);
            Console.WriteLine($"[host] Shift+Up (permission {PlayerDB.userData.permission}, can force levels {TrainingProgression.CanForceLevels}): " +
                              $"selected level {selected} -> {results.ProgressionOutcome?.newSelectedLevel}");
            // A forced step is presented as a result's is.
            if (results.ProgressionOutcome?.newSelectedLevel != selected && !ShowResults(results)) return null;
            results = Replay(results, "PlayNextLevelButton", 50);
            results = results != null ? Replay(results, "RetryButton", 20) : null;
            return results != null ? Replay(results, "PlayLowerLevelButton", 100) : null;
        }

        /// <summary>Clicks a button of the results screen that loads the training again, plays it at about the given
        /// accuracy and shows its results screen.</summary>
        static ResultsCanvas Replay(ResultsCanvas results, string button, int accuracy)
        {
            GameObject target = Flow.Child(results.gameObject, button);
            if (!target.activeInHierarchy) { Flow.Fail($"the results screen shows no {button}"); return null; }
            Flow.Click(target);
            if (!Tools.ContinueToTraining(TrainingKey.AIM_WARM_UP)) return null;
            TrainingConfigData config = TrainingConfig.GetCurrentTrainingData();
            Console.WriteLine($"[host] {config.trainingTitle.trainingKey} level {config.level} loads (highest unlocked {config.highestUnlockedLevel}), played at {accuracy}% accuracy");
            if (!Player.Until(() => { PlayAt(accuracy); return Object.FindObjectOfType<ResultsCanvas>() != null; }, 600f))
            {
                Flow.Fail("the training did not end");
                return null;
            }
            results = Object.FindObjectOfType<ResultsCanvas>();
            Watch(results);
            Player.Wait(2f);
            TrainingResultsDisplayer shown = results.trainingResultsDisplayer;
            Console.WriteLine($"[host] results screen: {shown.trainingTitleText.text} {shown.trainingLevelText.text}, score {((TMP_Text)Get(shown.resultsScoreDisplayer, "_scoreValueText")).text}");
            return ShowResults(results) ? results : null;
        }

        /// <summary>One frame of AIM_WARM_UP's scripted player at about the given accuracy: the oldest target's key on it
        /// while the hits are under that share, else on an empty spot (a miss).</summary>
        static void PlayAt(int accuracy)
        {
            var manager = Object.FindObjectOfType<AimWarmUpManager>();
            AimWarmUpTarget target = Object.FindObjectsOfType<AimWarmUpTarget>().FirstOrDefault(t => !t.clicked);
            if (manager == null || target == null) return;
            ResultsGeneral counts = ((ResultAimWarmUpData)Get(manager, "_resultData")).resultsGeneral;
            if (counts.hits * 100 < accuracy * (counts.hits + counts.failures + 1)) Flow.Play(TrainingKey.AIM_WARM_UP);
            else Flow.PointAndPress(new Vector3(4.5f, 0f, 0f), (KeyAction)Get(target, "_interactKeyAction"));
        }

        /// <summary>--visit levels: after PlayOn's levels (Flow runs it on the default run's results screen), the level
        /// that the training section keeps for the training.</summary>
        static bool VisitLevels()
        {
            TrainingConfigFileSaveData kept = FirebaseTrainingConfigs.GetTrainingConfiguration(TrainingKey.AIM_WARM_UP, TrainingConfigType.Standard);
            Console.WriteLine($"[host] AIM_WARM_UP kept at level {kept?.level}, highest unlocked {kept?.highestUnlockedLevel}");
            return true;
        }
    }
}
