/*
 * Runs the mouse variant of the reaction test. The change only swaps the sprite and starts the
 * timer, and the first input afterwards ends the round. The round succeeds when the move-click or
 * select-click action is held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MouseReactionTimeComponent : ReactionTimeComponent
{
    public override string StartTraining(ResultData resultData)
    {
        resultData.trainingTitle = new TrainingTitle(TrainingKey.MOUSE_REACTION);
        return "TRAINING.REACTION_TIME.GREEN";
    }

    public override ChangeData SetChange()
    {
        return new ChangeData
        {
            changeSprite = true,
            startCounter = true,
            topLocalizationKey = "TRAINING.REACTION_TIME.NOW"
        };
    }

    public override WaitingData Waiting()
    {
        WaitingData waitingData = new();

        if (InputManager.GetKeysDown(true).Count > 0)
        {
            // Pressing anything else ends the round as a failure with the wrong-key message.
            waitingData.isSuccessful = InputManager.GetKey(KeyAction.evtPlayerMoveClick) || InputManager.GetKey(KeyAction.evtPlayerSelectClick);
            waitingData.roundHasEnded = true;
            if (!waitingData.isSuccessful)
            {
                waitingData.topLocalizationKey = "TRAINING.REACTION_TIME.WRONG_KEY";
            }
        }

        return waitingData;
    }

    public override void Initialize()
    {
    }
}
