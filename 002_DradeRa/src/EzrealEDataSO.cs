/*
 * Asset data for the blink; both distances are stored as integers and converted through
 * EasingUtil.EspaceLolToUni on every read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EzrealEData", menuName = "ScriptableObjects/Abilities/Ezreal/EzrealEData", order = 1)]
public class EzrealEDataSO : AbilityDataSO
{
   public int blinkDistance = 475;
   public int homingMissileRange = 750;

   public float BlinkDistance{ get { return EasingUtil.EspaceLolToUni(blinkDistance);} }
   public float HomingMissileRange { get { return EasingUtil.EspaceLolToUni(homingMissileRange);} }
   
}
