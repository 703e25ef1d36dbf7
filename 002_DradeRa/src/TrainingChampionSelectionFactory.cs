/*
 * Scene singleton that opens the champion-selection popup for a training. It opens the popup
 * through PopupsManager and initializes it, which clears the popup's content parent. It then
 * places a fresh copy of the champion selection item there and initializes it with the same
 * training data. Reversing that order would let the popup's Reset destroy the new item.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class TrainingChampionSelectionFactory : MonoBehaviour
{
    public static TrainingChampionSelectionFactory instance;

    [SerializeField]
    private GameObject _popUpPrefab;

    [SerializeField]
    private BaseConfigurationItem _championSelectionItem;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    public void OpenConfiguration(TrainingConfigData trainingConfigData)
    {
        Debug.Log($"Opening Champion Selection of: {trainingConfigData.trainingTitle.trainingKey}");
        //Start PopUpManager Popup
        TrainingChampionSelectionPopUp popUp = PopupsManager.instance.OpenPopUp(_popUpPrefab).GetComponent<TrainingChampionSelectionPopUp>();
        popUp.Initialize(trainingConfigData);

        BaseConfigurationItem newChampionSelectionItem = Instantiate(_championSelectionItem, popUp.ChampionContentParent);
        BaseConfigurationItem item = newChampionSelectionItem.GetComponent<BaseConfigurationItem>();
        item.Initialize(trainingConfigData);
        
        AnalyticsUg.TrainingButtonPressed("champion_selection", trainingConfigData);
    }
}
