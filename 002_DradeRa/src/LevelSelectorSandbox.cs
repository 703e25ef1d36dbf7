/*
 * Builds a LevelSelectorState from three inspector values and shows it on the assigned track at
 * Start and whenever Apply is run from the context menu.
 */
using UnityEngine;

// Test scene driver for LevelSelectorTrack: shows the inspector's state on the track and logs the
// track's events.
public class LevelSelectorSandbox : MonoBehaviour
{
    [SerializeField] LevelSelectorTrack _track;

    [SerializeField] int _selectedLevel = 3;
    [SerializeField] int _highestUnlockedLevel = 5;
    [Range(0, 100)]
    [SerializeField] int _highestLevelScore = 40;

    [SerializeField] bool _logEvents = true;

    void Start()
    {
        // Creates a LocalizationManager when none exists, since level labels look up their text
        // through LocalizationManager.instance.
        if (LocalizationManager.instance == null) new LocalizationManager();

        _track.OnSelectionMoved += (a, b) => Log("selection moved", a, b);
        _track.OnLevelUnlocked += (a, b) => Log("level unlocked", a, b);
        _track.OnProgressChanged += (a, b) => Log("progress " + a.highestLevelScore + "->" + b.highestLevelScore, a, b);
        _track.OnRankUpStarted += (a, b) =>
        {
            Log("rank up started", a, b);
            // Reports the rank-up finished straight away from the start handler, so the finished
            // event follows the started one with nothing in between.
            _track.NotifyRankUpFinished();
        };
        _track.OnRankUpFinished += (a, b) => Log("rank up finished", a, b);

        Apply();
    }

    [ContextMenu("Apply inspector values")]
    public void Apply()
    {
        _track.Show(new LevelSelectorState(_selectedLevel, _highestUnlockedLevel, _highestLevelScore));
    }

    private void Log(string what, LevelSelectorState a, LevelSelectorState b)
    {
        if (!_logEvents) return;
        // Each line shows the before and after values; the centre level is read from the new state
        // only.
        Debug.Log($"LevelSelector {what}: selected {a.selectedLevel}->{b.selectedLevel}, " +
                $"highest {a.highestUnlockedLevel}->{b.highestUnlockedLevel}, centre {b.centerLevel}");
    }
}
