/*
 * Shows and edits one training's settings: the difficulty slider plus, for Warmup tasks, a
 * rotation speed slider, or otherwise lane and starting position toggles and a champion label.
 * Display methods read a TrainingConfigData, while the UI callbacks write into the training
 * returned by the GetSelectedTraining delegate. Champion changes come back through a popup event
 * and redraw the panel. Starting resolves random lane and team choices in every configured
 * training, then restarts training.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingConfigurationPanel : MonoBehaviour
{
    public enum ConfigurationType
    {
        Standard = 0,
        WarmUp,
    }
    
    [Header("Training Configuration")] 
    public CanvasGroup configurationCanvasGroup;
    public GameObject standardConfiguaration;
    public GameObject warmUpConfiguration;
    public Slider difficultySlider;

    [Header("Standard Configuration")] 
    public Toggle[] laneToggles;
    public Toggle[] startingPositionToggles;
    public Text selectedChampionLabel;
    
    [Header("WarmUp Configuration")]
    public Slider backgroundDarknessSlider;
    public Slider rotationSpeedSlider;

    [Header("Error")] 
    public GameObject trainingError;
    
    /// <summary>
    /// The delegate must be assigned before any callback or standard refresh runs. It is invoked
    /// again on each use, so every write goes to whatever training it returns at that moment.
    /// </summary>
    public delegate TrainingConfigData GetSelectedTrainingDelegate();

    public GetSelectedTrainingDelegate GetSelectedTraining;
    
    
    void Awake()
    {
        Debug.LogError("TrainingConfigurationPanel: OBSOLETE");
    }
    
    public void SetActivated(bool activated)
    {
        configurationCanvasGroup.interactable = activated;
        configurationCanvasGroup.enabled = !activated;
    }

    /// <summary>
    /// Any task other than Warmup counts as standard. The matching sub-panel is switched on before
    /// its controls are filled.
    /// </summary>
    public void UpdateTrainingConfigurationDisplayed(TrainingConfigData trainingData)
    {
        ConfigurationType configurationType = ConfigurationType.Standard;
        if(trainingData.trainingTitle.trainingTask == TrainingTask.Warmup)
            configurationType = ConfigurationType.WarmUp;
        
        ActivateCurrentConfigurationPanel(configurationType);

        switch (configurationType)
        {
            case ConfigurationType.Standard:
                UpdateStandardConfiguration(trainingData);
                break;
            case ConfigurationType.WarmUp:
                UpdateWarmUpConfiguration(trainingData);
                break;
            default:
                Debug.LogError("Couldn't classify training configuration type");
                break;
        }
    }

    private void ActivateCurrentConfigurationPanel(ConfigurationType configurationType)
    {
        warmUpConfiguration.SetActive(configurationType == ConfigurationType.WarmUp);
        standardConfiguaration.SetActive(configurationType == ConfigurationType.Standard);
    }

    private void UpdateWarmUpConfiguration(TrainingConfigData trainingConfigData)
    {
        // Args must hold ANGULAR_SPEED as a boxed float, since an unboxing cast needs the exact
        // type; a missing key throws.
        difficultySlider.value = trainingConfigData.level;
        rotationSpeedSlider.value = (float)trainingConfigData.args["ANGULAR_SPEED"];
    }

    private void UpdateStandardConfiguration(TrainingConfigData trainingConfigData)
    {
        difficultySlider.value = trainingConfigData.level;

        // LANE and TEAM are optional. When present, the value is used directly as the index of the
        // toggle to turn on, so it must lie within that toggle array.
        if (trainingConfigData.args.ContainsKey("LANE"))
        {
            laneToggles[(int) trainingConfigData.args["LANE"]].isOn = true;
        }
        if (trainingConfigData.args.ContainsKey("TEAM"))
        {
            startingPositionToggles[(int) trainingConfigData.args["TEAM"]].isOn = true;
        }

        // The champion is read from the delegate's training, not from the argument. Its key name
        // is upper-cased and prefixed with CHAMPION. to form the localization key.
        selectedChampionLabel.text = LocalizationManager.instance.GetLocalizedValue("CHAMPION." + GetSelectedTraining().championSO.keyName.ToUpper());
    }

    /// <summary>
    /// Replaces random markers in place. A LANE equal to Lane.MaxLanes becomes 0, 1 or 2, because
    /// the int Random.Range excludes its upper bound, and a TEAM of 2 becomes 0 or 1. The drawn
    /// value is then kept in the data.
    /// </summary>
    private void BuildRandomTrainings(TrainingConfigData trainingData)
    { 
        
        if(trainingData.args.ContainsKey("LANE") && (Lane)trainingData.args["LANE"]== Lane.MaxLanes)
        {
            trainingData.args["LANE"] = Random.Range(0,3);
            Debug.Log(string.Format(">>> Setting random Lane: {0}",(Lane)trainingData.args["LANE"]));
        }
        
        if(trainingData.args.ContainsKey("TEAM") && (int)trainingData.args["TEAM"]== 2)
        {
            trainingData.args["TEAM"] = Random.Range(0,2);
            Debug.Log(string.Format(">>> Setting random Field: {0}",trainingData.args["TEAM"]));
        }
    }

    #region UI Callbacks
    
    public void OnSliderLevelChanged(float newValue)
    {
        GetSelectedTraining().level = (int) newValue;
    }
    
    public void OnLaneToggle(Toggle laneToggle)
    {
        // Toggles also fire when switched off; only the one switched on records its array position
        // as the lane.
        if (!laneToggle.isOn)
        {
            return;
        }
        
        for (int i = 0; i < laneToggles.Length; ++i)
        {
            if (laneToggles[i] == laneToggle)
            {
                GetSelectedTraining().args["LANE"] = i;
                return;
            }
        }
    }
    
    public void OnStartingPositionToggle(Toggle startingPositionToggle)
    {
        if (!startingPositionToggle.isOn)
        {
            return;
        }
        
        for (int i = 0; i < startingPositionToggles.Length; ++i)
        {
            if (startingPositionToggles[i] == startingPositionToggle)
            {
                Debug.Log("Setting lane start to " + i);
                GetSelectedTraining().args["TEAM"] = i;
                return;
            }
        }
    }

    public void OnOpenChampionSelection()
    {
        Debug.LogError("TrainingConfigurationPanel: OBSOLETE");
    }

    public void OnOpenChampionConfiguration()
    {
        // Opens popup prefab 5. Only if the current popup is then a ChampionConfigSetter is it
        // given the selected champion and subscribed for changes.
        PopupsManager.instance.OpenPopUp(MainManager.instance.popupsPrefabs[5], null);

        if (PopupsManager.instance.currentPopup is ChampionConfigSetter championConfigSetter && championConfigSetter != null)
        {
            championConfigSetter.SetChampionToDisplay(GetSelectedTraining().championSO);
            championConfigSetter.OnChampionChanged += UpdateTrainingChampion;
        }
            
    }

    

    private void UpdateTrainingChampion(ChampionSO newChampion)
    {
        if (GetSelectedTraining() == null)
        {
            return;
        }

        GetSelectedTraining().championSO = newChampion;
        UpdateTrainingConfigurationDisplayed(GetSelectedTraining());
    }

    public void OnSliderRotationChanged(float rotation)
    {
        GetSelectedTraining().args["ANGULAR_SPEED"] = rotation;
    }

    public void OnBackgroundDarknessChanged(float darkness)
    {
  
    }
    
    public void OnOpenWarmupKeysConfiguration()
    {
        PopupsManager.instance.OpenPopUp(MainManager.instance.popupsPrefabs[6], null);
    }

  

    public void OnStartTraining()
    {
        // With no trainings configured, the error object is shown and nothing starts. Otherwise
        // each training gets concrete lane and team values before the restart.
        if (TrainingConfig.TrainingsCount == 0)
        {
            trainingError.SetActive(true);
            return;
        }

        foreach (var trainingData in TrainingConfig.GetTrainingsList)
        {
            BuildRandomTrainings(trainingData);
        }

        TrainingLoader.RestartTraining();
    }

    #endregion
}
