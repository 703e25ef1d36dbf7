/*
 * Configuration-panel item that lets the player pick the enemy AI champion for a training.
 * Initialize builds the candidate list from the asset's champions that ChampionManager resolves by
 * name, and trims it to the training's forced list when one exists. It then hands the list to a
 * child ChampionSelection, preselected on the config's current AI champion. A new selection is
 * written back into the training config through the asset, then the name text and camera portrait
 * are refreshed, both reading from that config.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ConfigurationItemEnemySelect : BaseConfigurationItem
{
    [SerializeField] private TMP_Text _championNameText;
    [SerializeField] private ChampionCameraPortrait _championCameraPortrait;
    [SerializeField] private EnemyAIChampionsSO _availableChampionsSO;

    private List<ChampionSO> _aiChampions;

    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        // With no default champion the item removes its own GameObject and skips base
        // initialization and the selection setup.
        if(trainingConfigData.championSO == null)
        {
            Debug.LogError($">>>ConfigurationItemChampionSelect: Training: {trainingConfigData.trainingTitle.trainingKey} doesn't have a default champion.");
            Destroy(gameObject);
            return;
        }

        base.Initialize(trainingConfigData);

        _aiChampions = new List<ChampionSO>();

        // Champions that ChampionManager can't resolve by name are dropped without a log.
        foreach (var championSO in _availableChampionsSO.AvailableChampionList)
        {
            var aiChampionSo = ChampionManager.GetAiChampion(championSO.championName);
            if (aiChampionSo != null)
            {
                _aiChampions.Add(aiChampionSo);
            }
        }

        //Filter champions if the training has a forced champion list
        if (_trainingConfigData.trainingTitle.ForcedPlayableChampionList.Count > 0)
        {
            var forcedChampions = _trainingConfigData.trainingTitle.ForcedPlayableChampionList;

            // Iterating backwards keeps the remaining indices valid while RemoveAt shifts later
            // items down.
            for (int i = _aiChampions.Count - 1; i >= 0; i--)
            {
                // Enum.Parse throws if keyName is not a ChampionKey member name.
                if (!forcedChampions.Contains(System.Enum.Parse<ChampionKey>(_aiChampions[i].keyName)))
                {
                    _aiChampions.RemoveAt(i);
                }
            }
        }

        InitializeChampionSelection();
    }

    private void InitializeChampionSelection()
    {
        var hasValidSubscription = SubscriptionHandler.HasValidSubscription();
        var championSelection = GetComponentInChildren<ChampionSelection>();
        championSelection.InitializeChampionList(_aiChampions, hasValidSubscription);

        championSelection.SetSelectedChampionByChampionSO(
            ChampionManager.GetAiChampion(_trainingConfigData.GetAIChampion().championName));

        championSelection.OnChampionChanged += UpdateEnemyAIChampion;
        UpdateChampionPortraitGraphics();
    }

    private void UpdateChampionPortraitGraphics()
    {
        if (_championNameText)
        {
            _championNameText.text = _trainingConfigData.GetAIChampion().championName;
        }

        if (_championCameraPortrait)
        {
            _championCameraPortrait.DisplayChampion(_trainingConfigData.GetAIChampion().championName);
        }
    }

    private void UpdateEnemyAIChampion(ChampionSO championSO)
    {
        // The asset matches this key against its entries' championName, so the two strings must
        // agree for the config to change.
        _availableChampionsSO.SetSelectedChamp(championSO.keyName, _trainingConfigData);

        UpdateChampionPortraitGraphics();
    }
}
