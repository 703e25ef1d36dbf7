/*
 * Logs the training key and the level asset's type, then passes both to PlayerDB.SaveTraining with
 * false as the third argument.
 */
using UnityEngine;

public static class ConsoleSaver
{
        public static void SaveTraining(TrainingParentSO levelSO, TrainingKey trainingKey){
          Debug.Log($"Console Saver: Saving Training {trainingKey} - LevelSO: {levelSO.GetType()}");
          PlayerDB.SaveTraining(levelSO, trainingKey, false);
        }
}
