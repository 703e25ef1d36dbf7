/*
 * Restarts the current training when the button is clicked. Unless the player earlier opted out of
 * reminders, stored as 1 under a PlayerPrefs key, it first pauses the training and opens a confirm
 * popup; with no TrainingParent in the scene it sets timeScale to 0 instead of pausing. Both
 * answers resume play before closing the popup, and confirming also stores the opt-out when its
 * toggle was checked, then restarts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ResetButton : MonoBehaviour
{
    [SerializeField] private GameObject _restartPopupPrefab;

    private TrainingParent _trainingParent;

    private bool _doNotRemind = false;

    private const string RESTART_POPUP_BODY_KEY = "POPUP.SETTINGS_RESTART_TRAINING";
    private const string PREF_DO_NOT_REMIND_RESTART = "DoNotRemindRestart";
    private const string DO_NOT_REMIND_KEY = "COMMON.DO_NOT_SHOW_AGAIN";

    private void Awake()
    {
        // Needs a Button on the same GameObject.
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void Start()
    {
        // May find none; the pause and resume steps then fall back to Time.timeScale.
        _trainingParent = FindObjectOfType<TrainingParent>();
    }

    private void OnClick()
    {
        if (PlayerPrefs.GetInt(PREF_DO_NOT_REMIND_RESTART, 0) == 1)
        {
            RestartTraining();
            return;
        }

        ShowRestartPopup();
    }

    private void ShowRestartPopup()
    {
        // Cleared each time the popup opens, so a toggle state from an earlier popup does not
        // carry over.
        _doNotRemind = false;

        if (_trainingParent != null)
        {
            _trainingParent.PauseTraining();
        }
        else
        {
            Time.timeScale = 0f;
        }

        UnityAction yesAction = new UnityAction(() =>
        {
            if (_trainingParent != null) { _trainingParent.ResumeTraining(); }
            else { Time.timeScale = 1f; }

            if (_doNotRemind)
            {
                PlayerPrefs.SetInt(PREF_DO_NOT_REMIND_RESTART, 1);
                PlayerPrefs.Save();
            }

            RestartTraining();
            PopupsManager.instance.Close();
        });

        UnityAction noAction = new UnityAction(() =>
        {
            if (_trainingParent != null) { _trainingParent.ResumeTraining(); }
            else { Time.timeScale = 1f; }

            PopupsManager.instance.Close();
        });

        BuildablePopUp pop;
        // With a prefab, the popup is built from it using the body key; otherwise a modal popup
        // opens with the same key. The actions are passed yes first, then no.
        if (_restartPopupPrefab != null)
        {
            pop = PopupsManager.instance.OpenPopUp(_restartPopupPrefab, new PopUpContentData(RESTART_POPUP_BODY_KEY)) as BuildablePopUp;
            pop?.SetOnClickDefaultButtons(new UnityAction[] { yesAction, noAction });
        }
        else
        {
            pop = PopupsManager.instance.OpenModalPopUp(RESTART_POPUP_BODY_KEY, new UnityAction[] { yesAction, noAction });
        }

        if (pop != null)
        {
            // The do-not-show-again toggle is attached only when a BuildablePopUp came back.
            pop.SetToggle(DO_NOT_REMIND_KEY, OnToggleChanged);
        }
    }

    private void OnToggleChanged(bool value)
    {
        _doNotRemind = value;
    }

    private void RestartTraining()
    {
        TrainingLoader.RestartTraining();
    }
}
