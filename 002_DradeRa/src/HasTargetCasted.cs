using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections;
using UnityEngine;

public class HasTargetCasted : Conditional
{
    public SharedChampionController ChampionToTrack;
    public float AlarmDuration; // set how reactive you want the ai to be

    // output
    [Header("Output")]
    public SharedBaseCastable Castable;
    public SharedCastData CastData;

    private SpellCasterManager _spellCaster;
    private bool _hasCasted;

    /// <summary>
    /// Subscribes on every start after removing the previous subscription, so a task restarted many
    /// times keeps a single handler on the tracked caster.
    /// </summary>
    public override void OnStart()
    {
        if (_spellCaster != null) _spellCaster.OnStartingToCastEvent -= HasCasted;
        _spellCaster = ChampionToTrack.Value.SpellCasterManager;
        _spellCaster.OnStartingToCastEvent += HasCasted;
    }

    void HasCasted(CastingArgs args)
    {
        // Casts with no castable or a default cast payload are ignored, so outputs only ever hold
        // a real cast.
        if (args.BaseCasteable == null || args.CastData.Equals(default(CastData))) return;

        // if also starting a new cast while the ai is still reacting to the end of the other cast
        StopAllCoroutines();

        StartCoroutine(CastedAlarmDuration());
        
        Castable.Value = args.BaseCasteable;
        CastData.Value = args.CastData;
        
    }

    /// <summary>
    /// Restarted on each new cast, so the window always counts from the most recent cast rather
    /// than the first.
    /// </summary>
    IEnumerator CastedAlarmDuration()
    {
        _hasCasted = true;
        
        // The flag stays true for AlarmDuration seconds; with 0 it clears on the next frame check.
        yield return new WaitForSeconds(AlarmDuration);

        _hasCasted = false;
    }

    public override TaskStatus OnUpdate()
    {
        if (!_hasCasted) return TaskStatus.Failure;
        
        return TaskStatus.Success;
    }
}
