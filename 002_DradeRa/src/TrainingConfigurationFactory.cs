/*
 * Builds the configuration popup for a training from ConfigItemsListSO prefabs. OpenConfiguration
 * remembers the training, opens and initializes the popup and wires its start button. It then adds
 * one item chosen by task mode and one item per training argument key, and rebuilds the layout.
 * OnStartTaskButton loads the training remembered by the last OpenConfiguration call.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class TrainingConfigurationFactory : MonoBehaviour
{
    [SerializeField]
    private GameObject _configPopUpPrefab;

    [SerializeField]
    private ConfigItemsListSO _configItemsList;

    private TrainingConfigurationPopUp _popUp;
    private TrainingConfigData trainingConfig;
    
    public void OpenConfiguration(TrainingConfigData trainingConfig)
    {
        this.trainingConfig = trainingConfig;
        Debug.Log($"Opening Configuration of: {trainingConfig.trainingTitle.trainingKey}");
        //Start PopUpManager Popup
        _popUp = PopupsManager.instance.OpenPopUp(_configPopUpPrefab).GetComponent<TrainingConfigurationPopUp>();
        _popUp.Initialize(trainingConfig);
        _popUp.SetOnClickDefaultButtons(
            OnStartTaskButton
        );
        
        switch (EasingUtil.GetTaskMode(trainingConfig.trainingTitle.trainingKey))
        {
            case TaskModes.TRAINING:
                if (trainingConfig.trainingTitle.HasLevels)
                {
                    // Weekly routine trainings get the LOCKED_LEVEL item instead of LEVEL;
                    // trainings without levels get neither.
                    InstantiateConfigurationItem(trainingConfig.trainingSource == TrainingSource.WeeklyRoutine ? "LOCKED_LEVEL" : "LEVEL" , _popUp.LayoutContentParent, trainingConfig);
                }
                break;
            case TaskModes.SURVIVAL:
                InstantiateConfigurationItem("SURVIVAL_RECORD" , _popUp.LayoutContentParent, trainingConfig);
                break;
        }
        
        // Each argument key is looked up as a configuration key, and keys with no entry produce no
        // item.
        foreach (var argument in trainingConfig.args)
        {
            InstantiateConfigurationItem(argument.Key , _popUp.LayoutContentParent, trainingConfig);
        }

        _popUp.RebuildLayout();
        
        AnalyticsUg.TrainingButtonPressed("config_task", trainingConfig);
    }

    private void InstantiateConfigurationItem(string configKey, Transform parent, TrainingConfigData trainingConfigData)
    {
        BaseConfigurationItem configItem = _configItemsList.GetConfigurationItem(configKey);
        // GetConfigurationItem logs an error and returns null for an unknown key, so that key is
        // skipped.
        if (!configItem) 
        {
            return;
        }

        BaseConfigurationItem newItemConfigObject = Instantiate(configItem, parent);
        BaseConfigurationItem newItem = newItemConfigObject.GetComponent<BaseConfigurationItem>();
        newItem.Initialize(trainingConfigData);
    }

    /// <summary>
    /// True when the training has default arguments or a trainingTaskV2 other than _MAX.
    /// </summary>
    public static bool TrainingHasConfiguration(TrainingTitle trainingTitle)
    {
        return TrainingConfigArguments.GetDefaultArguments(trainingTitle.trainingKey).Count > 0 || trainingTitle.trainingTaskV2 != TrainingTaskV2._MAX;
    }
    
    public void OnStartTaskButton()
    {
        TrainingLoader.LoadTraining(trainingConfig, EasingUtil.GetTaskMode(trainingConfig.trainingTitle.trainingKey));
    }
}
