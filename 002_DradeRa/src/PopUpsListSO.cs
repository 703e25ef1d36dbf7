/*
 * Asset mapping each pop-up type to a prefab through an inspector-set array.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "PopUps List", menuName = "ScriptableObjects/PopUps/PopUpsList")]
public class PopUpsListSO : ScriptableObject
{
    [SerializeField] private PopUpListElement[] _popUpList;

    public enum PopUpType
    {
        UserSelected, ToastPopUp, Modal, TrainerInfo, TrainingTutorial, Tutorial, TrainingInfo, Premium, ReferAFriend, GeneralInfo,
    }

    public GameObject GetPopUp(PopUpType popUpType)
    {
        // The first element with the type wins; a type with no element yields null rather than an
        // exception.
        return _popUpList.FirstOrDefault(x => x.popUpType == popUpType)?.popUpPrefab;
    }

    [System.Serializable]
    class PopUpListElement
    {
        public PopUpType popUpType;
        public GameObject popUpPrefab;
    }

}
