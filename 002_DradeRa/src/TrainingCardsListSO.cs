/*
 * Editor-configured training card list: the older KeyToCardList pairs each TrainingKey with a
 * sprite and visibility flags, while OrderedTrainings holds TrainingDefinitionSO assets. The
 * context-menu methods bulk-toggle flags across the older list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TrainingCardList", menuName = "ScriptableObjects/Trainings/TrainingCardList")]
public class TrainingCardsListSO : ScriptableObject
{

    public bool showAllTrainings = false;
    [Header("Deprecated")]
    [System.Obsolete("Use OrderedTrainings instead")]
    public TrainingCardInfo[] KeyToCardList;
    /// <summary>
    /// Every entry is scanned without stopping, so a duplicated key yields the last match's image;
    /// no match returns null.
    /// </summary>
    public Sprite GetSprite(TrainingKey trainingKey)
    {
        Sprite toReturn = null;
        foreach (TrainingCardInfo item in KeyToCardList)
        {
            if (item.TrainingKey == trainingKey)
            {
                toReturn = item.Image;
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Runs from the asset's inspector context menu and sets the flag on every entry of
    /// KeyToCardList; the next three methods do the same for the other flag and value.
    /// </summary>
    [ContextMenu("Turn Off All Trainings")]
    private void TurnOffAllTrainings()
    {
        foreach (TrainingCardInfo info in KeyToCardList)
        {
            info.ShowTrainingCard = false;
        }
    }

    [ContextMenu("Turn On All Trainings")]
    private void TurnOnAllTrainings()
    {
        foreach (TrainingCardInfo info in KeyToCardList)
        {
            info.ShowTrainingCard = true;
        }
    }

    [ContextMenu("Turn Off All Survivals")]
    private void TurnOffAllSurvivals()
    {
        foreach (TrainingCardInfo info in KeyToCardList)
        {
            info.ShowSurvival = false;
        }
    }

    [ContextMenu("Turn On All Survivals")]
    private void TurnOnAllSurvivals()
    {
        foreach (TrainingCardInfo info in KeyToCardList)
        {
            info.ShowSurvival = true;
        }
    }

    [Header("New System")]
    public List<TrainingDefinitionSO> OrderedTrainings = new List<TrainingDefinitionSO>();
}

[System.Serializable]
public class TrainingCardInfo
{
    public TrainingKey TrainingKey;
    public Sprite Image;
    public bool ShowSurvival;
    /// <summary>
    /// New cards start shown, while survival starts off.
    /// </summary>
    public bool ShowTrainingCard = true;
}
