/*
 * Asset data for the dash-and-stab ability; _stabRange is stored raw and converted through
 * EasingUtil.EspaceLolToUni each time StabRange is read.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "FioraQData", menuName = "ScriptableObjects/Abilities/Fiora/FioraQData", order = 1)]
public class FioraQDataSO : AbilityDashDataSO
{
    public SoundEffects hitSFX;
    public GameObject stabVFX;
    public int baseDamage = 90;
    [SerializeField] private float _stabRange = 420;

    public float StabRange { get { return EasingUtil.EspaceLolToUni(_stabRange); } }
}
