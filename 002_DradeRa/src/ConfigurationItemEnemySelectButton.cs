/*
 * Configuration tile that shows the current AI opponent's name and icon, with a button that opens
 * a selection popup. The popup receives the same TrainingConfigData and a freshly instantiated
 * enemy-selection item under its champion content parent. When the popup closes, RefreshPreview
 * rereads the AI champion from the shared data, so the tile reflects any change made inside.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfigurationItemEnemySelectButton : BaseConfigurationItem
{
    [SerializeField] private Button _button;
    [SerializeField] private Image _championIcon;
    [SerializeField] private TMP_Text _championNameText;
    [SerializeField] private ChampionIconsListSO _championIconsList;

    [Header("Popup")]
    [SerializeField] private GameObject _popUpPrefab;
    [SerializeField] private BaseConfigurationItem _enemySelectionItem;

    public override void Initialize (TrainingConfigData trainingConfigData)
    {
        if (trainingConfigData.championSO == null)
        {
            Debug.LogError(">>>ConfigurationItemEnemySelectButton: Training: " + trainingConfigData.trainingTitle.trainingKey + " doesn't have a default champion.");
            Destroy(gameObject);
            return;
        }

        base.Initialize(trainingConfigData);

        if (_button != null)
        {
            // Removing the listener before adding it keeps repeated Initialize calls from stacking
            // several OpenSelection calls onto one click.
            _button.onClick.RemoveListener(OpenSelection);
            _button.onClick.AddListener(OpenSelection);
        }

        RefreshPreview();
    }

    private void OpenSelection ()
    {
        if (_trainingConfigData == null)
            return;

        TrainingChampionSelectionPopUp popUp = PopupsManager.instance.OpenPopUp(_popUpPrefab).GetComponent<TrainingChampionSelectionPopUp>();

        popUp.Initialize(_trainingConfigData);
        popUp.OnClosed += RefreshPreview;

        // A new item is created for each opening and parented under that popup's content, then
        // given the shared config data.
        BaseConfigurationItem enemySelectionItem = Instantiate(_enemySelectionItem, popUp.ChampionContentParent);
        enemySelectionItem.GetComponent<BaseConfigurationItem>().Initialize(_trainingConfigData);

        AnalyticsUg.TrainingButtonPressed("enemy_selection", _trainingConfigData);
    }

    private void RefreshPreview ()
    {
        string championName = _trainingConfigData.GetAIChampion().championName;

        if (_championNameText != null)
        {
            _championNameText.text = championName;
        }
        
        if (_championIcon != null && _championIconsList != null)
        {   
            Sprite icon = _championIconsList.GetSprite(championName);
            _championIcon.sprite = icon;
            // The image is hidden when the list returns no sprite for the name, so no blank icon
            // appears.
            _championIcon.enabled = (icon != null);
        }
    }
	
}
