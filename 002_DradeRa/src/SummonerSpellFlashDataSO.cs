/*
 * Asset data for Flash: an integer blink distance, converted through EasingUtil.EspaceLolToUni
 * whenever BlinkDistance is read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SummonerSpellFlashData", menuName = "ScriptableObjects/Spells/SummonerSpellFlashData", order = 1)]
public class SummonerSpellFlashDataSO : SpellDataSO {
    public int blinkDistance = 400;
    public float BlinkDistance => EasingUtil.EspaceLolToUni(blinkDistance);
}
