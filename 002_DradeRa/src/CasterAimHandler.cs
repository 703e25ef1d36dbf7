/*
 * Holds what an AI caster needs to aim one ability at one target: the target, a hit time, a range
 * and a fixed offset. GetAbilityDestination adds the offset to the position AIHelper returns for
 * the hit time. Subclasses decide in CheckTargetIsInRange when casting is allowed.
 */
using UnityEngine;

public abstract class CasterAimHandler
{
    protected Actor _targetChampionController;
    protected ChampionController _championController;

    private readonly Vector3 _randomDirectionOffset;

    protected float _abilityRange;

    private readonly float _abilityHitTime;

    protected CasterAimHandler(ChampionController championController, Actor targetChampionController, float abilityHitTime, float abilityRange, Vector3 randomDirectionOffset)
    {
        _championController = championController;
        // A null target falls back to the player champion, so a handler built without a target
        // aims at the player.
        _targetChampionController = targetChampionController == null ? MobaTrainingParent.GetChampionPlayer() : targetChampionController;

        _abilityRange = abilityRange;
        _randomDirectionOffset = randomDirectionOffset;
        _abilityHitTime = abilityHitTime;
    }

    /// <summary>
    /// The offset is readonly, so every destination from one handler shifts by the same vector. For
    /// example, (1,0,0) moves each point one unit along x.
    /// </summary>
    public Vector3 GetAbilityDestination() => AIHelper.GetTargetFuturePosition(_championController, _targetChampionController, _abilityHitTime) + _randomDirectionOffset;
    public Actor GetTarget() => _targetChampionController;
    public Vector3 GetOffsetDirection() => _randomDirectionOffset;

    public abstract bool CheckTargetIsInRange();

    /// <summary>
    /// The range is not readonly, so a new value changes every later range check on this handler.
    /// </summary>
    public void SetAbilityRange(float abilityRange)
    {
        _abilityRange = abilityRange;
    }
}
