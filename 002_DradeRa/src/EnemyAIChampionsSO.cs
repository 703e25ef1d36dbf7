/*
 * Asset holding the enemy AI champion roster, also published through a static field, and writing a
 * chosen entry into a training config by name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/Enemy AI Champions", fileName = "EnemyAIChampionsSO")]
public class EnemyAIChampionsSO : ScriptableObject
{
    /// <summary>
    /// Set to this instance's list in OnEnable, so with several instances it holds the list of
    /// whichever was enabled last.
    /// </summary>
    public static List<AIChampion> availableChampionList;
    
    [SerializeField] private List<AIChampion> championList = new List<AIChampion>();

    public IReadOnlyList<AIChampion> AvailableChampionList => championList;

    private void OnEnable() //Different instances of the so need to access the list. It is static
    {
        availableChampionList = championList;
    }

    public void SetSelectedChamp(string championName, TrainingConfigData trainingConfigData)
    {
        if (championList == null)
        {
            Debug.LogError("Champion list is null.");
            return;
        }

        // The first entry whose championName matches wins; null entries are skipped, and no match
        // leaves the config unchanged and logs an error.
        foreach (var champion in championList)
        {
            if (champion != null && champion.championName == championName)
            {
                trainingConfigData.SetAIChampion(champion);
                return;
            }
        }

        Debug.LogError(">>>EnemyChampionSo: SetSelectedChamp called with wrong champion name or champion not in list: " + championName);
    }
}
