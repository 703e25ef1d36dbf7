/*
 * Standard-training callback that, after progression, fades in the play-next-level button on a
 * level up or the play-lower-level button on a level down, plus a matching level-changed label.
 * With no change, the label and both buttons are hidden.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class StandardTrainingResultsLevelCallback : AResultsLevelCallback
{
    private const string LEVEL_UP_LOCALIZED_KEY = "COMMON.LEVELED_UP";
    private const string LEVEL_DOWN_LOCALIZED_KEY = "COMMON.LEVELLED_DOWN";

    [FormerlySerializedAs("_levelUpButton")]
    [SerializeField]
    private GameObject _playNextLevelButton;
    [FormerlySerializedAs("_levelDownButton")]
    [SerializeField]
    private GameObject _playLowerLevelButton;
    [SerializeField]
    private LocalizedTMP _levelChangedText;

    public override ResultsCallbackType Type => ResultsCallbackType.StandardTraining;

    public override void OnProgressionApplied(TrainingProgressionOutcome outcome)
    {
        // Reveal skips hiding an object that is already inactive, so only visible buttons fade
        // out.
        Reveal(_playNextLevelButton, outcome.LeveledUp);
        Reveal(_playLowerLevelButton, outcome.LeveledDown);

        if (!outcome.LeveledUp && !outcome.LeveledDown)
        {
            Reveal(_levelChangedText.gameObject, false);
            return;
        }
        _levelChangedText.SetKey(outcome.LeveledUp ? LEVEL_UP_LOCALIZED_KEY : LEVEL_DOWN_LOCALIZED_KEY);
        Reveal(_levelChangedText.gameObject, true);
    }
}
