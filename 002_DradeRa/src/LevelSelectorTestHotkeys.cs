/*
 * Lets a Shift-held hotkey replay the track's progress, level-unlock and rank-up animations, each
 * building before and after LevelSelectorStates from the track's State and passing both to the
 * matching track method.
 */
using UnityEngine;

public class LevelSelectorTestHotkeys : MonoBehaviour
{
    [SerializeField] private LevelSelectorTrack _track;
    [SerializeField] private KeyCode _levelUnlockKey = KeyCode.U;
    [SerializeField] private KeyCode _rankUpKey = KeyCode.R;
    [SerializeField] private KeyCode _progressKey = KeyCode.P;
    [SerializeField] private int _progressStep = 20;
    [SerializeField] private bool _requirePermission = true;

    void Update()
    {
        // With _requirePermission set, nothing fires unless user data is loaded and its permission
        // is 99.
        if (_requirePermission && (PlayerDB.userData == null || PlayerDB.userData.permission != 99))
            return;

        if (!Input.GetKey(KeyCode.LeftShift))
            return;

        // At most one hotkey acts per frame, and earlier checks win.
        if (Input.GetKeyDown(_levelUnlockKey)) { PlayLevelUnlock(); return; }
        if (Input.GetKeyDown(_rankUpKey)) { PlayRankUp(); return; }
        if (Input.GetKeyDown(_progressKey)) { PlayProgress(); }
    }

    private void PlayProgress()
    {
        var before = _track.State;
        // The score rises by _progressStep but caps at 79, e.g. 70 + 20 gives 79.
        var score = Mathf.Min(before.highestLevelScore + _progressStep, 79);
        // Selection and centre both move to the highest unlocked level.
        var after = new LevelSelectorState(
            before.highestUnlockedLevel, before.highestUnlockedLevel, before.highestUnlockedLevel, score);

        _track.PlayProgress(before, after);
    }

    private void PlayLevelUnlock()
    {
        var before = _track.State;
        var level = before.highestUnlockedLevel + 1;
        var after = new LevelSelectorState(level, level, level, 0);

        _track.PlayLevelUnlock(before, after);
    }

    private void PlayRankUp()
    {
        var decision = _track.Decider.Decide(_track.State.highestUnlockedLevel);
        // Without a next rank above the top level, nothing plays.
        if (!decision.HasNextRank)
            return;

        var before = new LevelSelectorState(
            decision.nextRankLevel - 1, decision.nextRankLevel - 1, decision.nextRankLevel - 1, 80);
        var after = new LevelSelectorState(
            decision.nextRankLevel, decision.nextRankLevel, decision.nextRankLevel, 0);

        // Snapping to the level just below the rank, at score 80, makes the animated rank-up start
        // one level short.
        _track.Show(before);
        _track.PlayRankUp(before, after);
    }
}
