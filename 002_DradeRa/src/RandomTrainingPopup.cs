/*
 * Picks a random training on start and lets the player launch it. Keys are drawn until one maps to
 * a supported level type; lane, team and champion are randomized for the two microgames, and the
 * slider gets a random level. OnStartTraining passes the config with the slider's current level to
 * TrainingConfig and restarts the training.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RandomTrainingPopup : PopupParent
{
    public Text trainingText;
    public Slider levelSlider;

    public TrainingConfigData training = new TrainingConfigData();

    void Start()
    {
        bool next;

        do
        {
            next = false;

            // Integer Random.Range excludes its upper bound, so values 0 to 87 are cast; a key
            // outside the three handled cases sets next and the loop draws again.
            training.trainingTitle.trainingKey = (TrainingKey)UnityEngine.Random.Range(0, 88);
            switch (training.trainingTitle.trainingKey)
            {
                case TrainingKey.WU0:
                    training.levelSO = new KeyRainWarmUpSO();
                    break;
                case TrainingKey.LH:
                    training.levelSO = new LastHitMicrogameSO();
                    break;
                case TrainingKey.TH:
                    training.levelSO = new TowerHitMicrogameSO();
                    break;
                default:
                    next = true;
                    break;
            }

            if (training.trainingTitle.trainingKey == TrainingKey.LH || training.trainingTitle.trainingKey == TrainingKey.TH)
            {
                // LANE gets 0, 1 or 2 and TEAM gets 0 or 1.
                training.args["LANE"] = UnityEngine.Random.Range(0, 3);
                training.args["TEAM"] = UnityEngine.Random.Range(0, 2);

                SetChampion();
            }

        } while (next);

        // Gives a starting level from 1 to 10.
        levelSlider.value = UnityEngine.Random.Range(1, 11);

        string task = LocalizationManager.instance.GetLocalizedValue("COMMON.TRAINING_" + training.trainingTitle.trainingTask.ToString().ToUpper());
        string key = LocalizationManager.instance.GetLocalizedValue("COMMON.TRAINING_" + training.trainingTitle.trainingKey.ToString().ToUpper());
        trainingText.text = (task + " " + key).ToUpper();
    }

    public void SetChampion()
    {
        List<ChampionSO> list = ChampionManager.GetUnlockedChampionList();

        // Range(0, Count) yields an index from 0 to Count - 1 into the unlocked list.
        int random = UnityEngine.Random.Range(0, list.Count);
        training.championSO = list[random].Clone();
    }

    public void OnStartTraining()
    {
        training.level = (int)levelSlider.value;
        TrainingConfig.SetTraining(training);
        TrainingLoader.RestartTraining();
    }
}
