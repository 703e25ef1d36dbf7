/*
 * Configuration tile where the player picks their champion for a training. It builds the list of
 * selectable champions, narrowed to the training's forced list when that list is not empty, and
 * hands it to a child ChampionSelection. Each pick is written back into the shared
 * TrainingConfigData, and the name text and camera portrait are then redrawn from championSO.
 * Everything after the null check reads _trainingConfigData, so it runs only after
 * base.Initialize.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ConfigurationItemChampionSelect : BaseConfigurationItem
{
    [SerializeField] private TMP_Text _championNameText;
    [SerializeField] private ChampionCameraPortrait _championCameraPortrait;
    
    private List<ChampionSO> _trainingPlayableChampions = new List<ChampionSO>();

    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        // Without a default champion the tile destroys itself before base.Initialize, so nothing
        // is bound or selected.
        if (trainingConfigData.championSO == null)
        {
            Debug.LogError(">>>ConfigurationItemChampionSelect: Training: " + trainingConfigData.trainingTitle.trainingKey + " doesn't have a default champion.");
            Destroy(gameObject);
            return;
        }

        base.Initialize(trainingConfigData);

        _trainingPlayableChampions = ChampionManager.GetPlayableChampions();

        if (_trainingConfigData.trainingTitle.ForcedPlayableChampionList.Count > 0)
        {
            //We have to remove the non-forced champions from the list....
            List<ChampionKey> trainingChampList = _trainingConfigData.trainingTitle.ForcedPlayableChampionList;
            // Iterates backwards so that RemoveAt never shifts an index still to be checked. For
            // example, removing index 3 of 5 leaves indexes 0 to 2 unchanged for the next steps.
            for (int i = _trainingPlayableChampions.Count - 1; i >= 0; i--)
            {
                // Enum.Parse throws when a champion's keyName is not a ChampionKey name.
                if(!trainingChampList.Contains(System.Enum.Parse<ChampionKey>(_trainingPlayableChampions[i].keyName)))
                    _trainingPlayableChampions.RemoveAt(i);
            }
        }
        
        InitializeChampionSelection();
    }

    private void InitializeChampionSelection()
    {
        bool hasValidSubscription = SubscriptionHandler.HasValidSubscription();
        ChampionSelection championSelection = GetComponentInChildren<ChampionSelection>();
        championSelection.InitializeChampionList(_trainingPlayableChampions, hasValidSubscription);
        championSelection.SetSelectedChampionByChampionSO(_trainingConfigData.championSO);
        // The handler is attached only after the initial selection is set, so that call cannot
        // reach UpdateTrainingChampion. The portrait is drawn explicitly on the next line instead.
        championSelection.OnChampionChanged += UpdateTrainingChampion;
        UpdateChampionPortraitGraphics();
    }

    private void UpdateChampionPortraitGraphics()
    {
        // Both graphics are optional and skipped when unassigned, using Unity's object null check.
        if (_championNameText)
        {
            _championNameText.text = _trainingConfigData.championSO.keyName;    
        }

        if (_championCameraPortrait)
        {
            _championCameraPortrait.DisplayChampion(_trainingConfigData.championSO.keyName);
        }
    }

    private void UpdateTrainingChampion(ChampionSO championSO)
    {
        _trainingConfigData.championSO = championSO;

        UpdateChampionPortraitGraphics();
    }
}
