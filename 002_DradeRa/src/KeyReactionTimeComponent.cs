/*
 * Runs the key variant of the reaction test. At the change it picks one of six spell actions at
 * random, shows its bound key label and starts the timer. The next key press ends the round and
 * succeeds only if that exact action is down. The key label is hidden again once the press is
 * handled, and on Initialize.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class KeyReactionTimeComponent : ReactionTimeComponent
{
    [Header("KeyReactionTime")]
    public TextMeshProUGUI keyText;

    private KeyAction _currentKey;
    protected KeyAction[] _keyMap;

    public void Awake()
    {
        _keyMap = new KeyAction[6] { KeyAction.evtCastSpell1, KeyAction.evtCastSpell2, KeyAction.evtCastSpell3, KeyAction.evtCastSpell4, KeyAction.evtCastAvatarSpell1, KeyAction.evtCastAvatarSpell2 };
    }

    public override string StartTraining(ResultData resultData)
    {
        resultData.trainingTitle = new TrainingTitle(TrainingKey.KEY_REACTION);
        return "TRAINING.REACTION_TIME.PRESS_KEY";
    }

    public override ChangeData SetChange()
    {
        SetKey();
        return new ChangeData
        {
            changeSprite = true,
            startCounter = true,
            topLocalizationKey = "TRAINING.REACTION_TIME.NOW"
        };
    }

    private void SetKey()
    {
        // The int overload of Random.Range excludes the upper bound, so the index runs from 0 to
        // 5.
        _currentKey = _keyMap[Random.Range(0, _keyMap.Length)];

        keyText.text = KeyMapHelperUI.GetKeyAvailableActionUI(_currentKey, true, true);
        keyText.gameObject.SetActive(true);
    }

    public override WaitingData Waiting()
    {
        WaitingData waitingData = new();

        if (InputManager.GetKeysDown(true).Count > 0)
        {
            // Any other key still ends the round, as a failure with the wrong-key message.
            waitingData.isSuccessful = InputManager.GetKeyDown(_currentKey);
            waitingData.roundHasEnded = true;
            if (!waitingData.isSuccessful)
            {
                waitingData.topLocalizationKey = "TRAINING.REACTION_TIME.WRONG_KEY";
            }
            keyText.gameObject.SetActive(false);
        }

        return waitingData;
    }

    public override void Initialize()
    {
        keyText.gameObject.SetActive(false);
    }
}
