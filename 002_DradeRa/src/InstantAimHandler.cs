/*
 * Aims instantly: the base gets a zero hit time, and the range check is the straight-line distance
 * between caster and target.
 */
using UnityEngine;

public class InstantAimHandler : CasterAimHandler
{
    public InstantAimHandler(ChampionController championController, Actor targetController, float castRange, Vector3 randomDirection = default) : base(championController,targetController,0,castRange,randomDirection)
    {
    }

    public override bool CheckTargetIsInRange()
    {
        if(_targetChampionController == null)
        {
            return false;
        }
        // Strictly less: with range 5, a distance of exactly 5 is out of range.
        return Vector3.Distance(_championController.transform.position, _targetChampionController.transform.position) < _abilityRange;
    }
}
