/*
 * Decides whether a charged ability can reach its target. It counts the distance the caster covers
 * while channeling before the release.
 */
using UnityEngine;

public class RangeOverTimeAimHandler : CasterAimHandler
{
    /// <summary>
    /// Margin taken off the reach, so the check passes only with some room to spare.
    /// </summary>
    private const float DISTANCE_TO_HIT_THRESHOLD = 1.5f;
    private readonly float _randomChannelTime;

    public RangeOverTimeAimHandler(ChampionController championController, Actor targetController, float timeIntoFuture, float abilityRange, Vector3 randomDirectionOffset, float randomChannelTime) 
        : base(championController, targetController, timeIntoFuture, abilityRange, randomDirectionOffset)
    {
        _randomChannelTime = randomChannelTime;
    }

    public override bool CheckTargetIsInRange()
    {
        float distanceFactor;
        
        // Usar la distancia del camino si tenemos un camino calculado
        if (_championController.Pathfinder.CurrentPath != null)
        {
            // Usa el método del pathfinder para calcular la distancia
            distanceFactor = _championController.Pathfinder.GetPathDistance(_championController.Pathfinder.CurrentPath);
        }
        else
        {
            // Usar distancia directa como fallback
            distanceFactor = Vector3.Distance(
                _championController.transform.position, 
                _targetChampionController.transform.position);
        }

        // Reach is channel time times speed plus range. With channel 2 s, speed 3 and range 10,
        // reach is 16, and the check needs a distance under 16 - 1.5 = 14.5.
        float maxDistance = _randomChannelTime * _championController.GetSpeedInUnityUnits() + _abilityRange;
        return distanceFactor < (maxDistance - DISTANCE_TO_HIT_THRESHOLD);
    }
}
