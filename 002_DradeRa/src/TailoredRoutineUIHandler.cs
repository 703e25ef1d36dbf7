/*
 * Shows the evaluation, configuration or weekly routine panel, one at a time, according to
 * TailoredRoutineManager's status. The evaluate button is visible only when the routine is ready.
 * The status is read from CurrentStatus in Awake and OnEnable, and it also arrives through the
 * status event while the object is enabled. The evaluate and configuration buttons open a confirm
 * popup for subscribers, and confirming sets the matching pending status by hand and closes the
 * popup. Users without a valid subscription get a paywall popup tagged with the button's source
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class TailoredRoutineUIHandler : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the tooltips of the configuration and evaluate buttons.
    /// </summary>
    const string ROUTINE_CONFIG_TOOLTIP_TITLE_KEY = "COMMON.ROUTINE.CONFIGURATION_BUTTON_TOOLTIP_TITLE";
    const string ROUTINE_CONFIG_TOOLTIP_DESCRIPTION_KEY = "COMMON.ROUTINE.CONFIGURATION_BUTTON_TOOLTIP_DESCRIPTION";
    const string PERFORM_EVALUATION_TOOLTIP_TITLE_KEY = "COMMON.ROUTINE.EVALUATION_BUTTON_TOOLTIP_TITLE";
    const string PERFORM_EVALUATION_TOOLTIP_DESCRIPTION_KEY = "COMMON.ROUTINE.EVALUATION_BUTTON_TOOLTIP_DESCRIPTION";
    
    [SerializeField] GameObject _evaluationPanel;
    [SerializeField] GameObject _configPanel;
    [SerializeField] GameObject _weeklyRoutinePanel;

    [SerializeField] Button _evaluateMeButton;
    [SerializeField] Button[] _configurationButtons;

    /// <summary>
    /// Panel now shown; null until the first SetPanel call.
    /// </summary>
    GameObject _currentPanel;
    
    void Awake()
    {
        // The first status is shown in Awake. Later status changes are received while the object
        // is enabled, and OnEnable shows the current status again.
        DisplayCurrentTailoredRoutineStatus(TailoredRoutineManager.CurrentStatus);
        
        // Awake runs once per object, so each button gets one listener however often the object is
        // enabled.
        _evaluateMeButton.onClick.AddListener(OpenEvaluationConfirmPanel);
        _configurationButtons.ForEach(x => x.onClick.AddListener(OpenConfigurationConfirmPanel));
        // Configuration tooltips sit 30 units higher with a 400-wide text; the evaluate tooltip
        // uses a default TooltipConfiguration.
        _configurationButtons.ForEach(x => TooltipFactory.CreateTooltip(x, new TooltipConfiguration { offset = new Vector2(0, 30), textWidth = 400 }, ROUTINE_CONFIG_TOOLTIP_TITLE_KEY, ROUTINE_CONFIG_TOOLTIP_DESCRIPTION_KEY));
        TooltipFactory.CreateTooltip(_evaluateMeButton, new TooltipConfiguration(), PERFORM_EVALUATION_TOOLTIP_TITLE_KEY, PERFORM_EVALUATION_TOOLTIP_DESCRIPTION_KEY);
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so the handler runs only while the object is
        // enabled.
        TailoredRoutineManager.OnTailoredRoutineStatusChanged += DisplayCurrentTailoredRoutineStatus;
        DisplayCurrentTailoredRoutineStatus(TailoredRoutineManager.CurrentStatus);
    }

    void OnDisable()
    {
        TailoredRoutineManager.OnTailoredRoutineStatusChanged -= DisplayCurrentTailoredRoutineStatus;
    }

    void OpenEvaluationConfirmPanel()
    {
        // The subscription is checked at click time, not when the listener was added.
        if (SubscriptionHandler.HasValidSubscription())
        {
            var onConfirmActions = new UnityEngine.Events.UnityAction[]
            {
                () =>
                {
                    // Runs only when the user confirms; cancelling leaves the status unchanged.
                    TailoredRoutineManager.SetStatusManually(TailoredRoutineManager.Status.EvaluationPending);
                    PopupsManager.instance.Close();
                }
            };

            PopupsManager.instance.OpenModalPopUp("COMMON.ROUTINE.RESTART_AFTER_EVALUATION_WARNING", 
                onConfirmActions);
        }
        else
        {
            GetPremiumPopUpGenerator.instance.OpenGetPremiumPopUp(PaywallSource.tailoredEvaluation);
        }
    }

    void OpenConfigurationConfirmPanel()
    {
        if (SubscriptionHandler.HasValidSubscription())
        {
            var onConfirmActions = new UnityEngine.Events.UnityAction[]
            {
                () =>
                {
                    TailoredRoutineManager.SetStatusManually(TailoredRoutineManager.Status.ConfigurationPending);
                    PopupsManager.instance.Close();
                }
            };

            PopupsManager.instance.OpenModalPopUp("COMMON.ROUTINE.RESTART_AFTER_CONFIGURATION_WARNING", 
                onConfirmActions);
        }
        else
        {
            GetPremiumPopUpGenerator.instance.OpenGetPremiumPopUp(PaywallSource.tailoredConfiguration);
        }   
    }
    
    void DisplayCurrentTailoredRoutineStatus(TailoredRoutineManager.Status status)
    {
        // Set before the switch, so the button is hidden for every status other than RoutineReady,
        // including statuses that change no panel.
        _evaluateMeButton.gameObject.SetActive(status == TailoredRoutineManager.Status.RoutineReady);
        
        // Any status other than these three leaves the current panel showing.
        switch (status)
        {
            case TailoredRoutineManager.Status.EvaluationPending:
                DisplayEvaluationRoutine(TailoredRoutineManager.EvaluationRoutine);
                break;
            case TailoredRoutineManager.Status.ConfigurationPending:
                DisplayConfiguration();
                break;
            case TailoredRoutineManager.Status.RoutineReady:
                DisplayWeeklyRoutine(TailoredRoutineManager.WeeklyRoutine);
                break;
        }
    }

    void DisplayEvaluationRoutine(Routine evaluationRoutine)
    {
        // A null routine logs an error and keeps the previously shown panel.
        if (evaluationRoutine == null)
        {
            Debug.LogError("Setting to print Evaluation Routine but is not initialized properly.");
            return;
        }

        SetPanel(_evaluationPanel);
    }

    void DisplayWeeklyRoutine(WeeklyRoutine weeklyRoutine)
    {
        if (weeklyRoutine == null)
        {
            Debug.LogError("Setting to print Weekly Routine but is not initialized properly.");
            return;
        }

        SetPanel(_weeklyRoutinePanel);
    }

    void DisplayConfiguration()
    {
        SetPanel(_configPanel);
    }

    void SetPanel(GameObject panel)
    {
        // Null on the first call, when no panel has been shown yet.
        if (_currentPanel != null)
        {
            _currentPanel.SetActive(false);
        }
        
        _currentPanel = panel;
        _currentPanel.SetActive(true);
    }

    public void OnTailoredRoutineConfigurationClicked()
    {
        // Sets the status directly, with no subscription check and no confirm popup.
        TailoredRoutineManager.SetStatusManually(TailoredRoutineManager.Status.ConfigurationPending);
    }
}
