using System;
using UnityEngine;

/// <summary>
/// One condition a stage must satisfy, judged against an earlier stage of the same
/// composite rather than against the composite as a whole.
/// </summary>
[Serializable]
public class StageCondition
{
    /// <summary>
    /// Naming the composite's own stage, or a later one, cannot be satisfied, because a stage that
    /// has not run satisfies no condition.
    /// </summary>
    [SerializeField]
    [Tooltip("An earlier stage of the same composite.")]
    private BaseAbility _stage;
    [SerializeField]
    private StageResult _required;
    [SerializeField]
    [Tooltip("Hit and Missed only: the actor types that count. None counts any hit. "
       + "Only projectiles report the actors they strike today, so a filter on an "
       + "area stage never sees one.")]
    private ActorType _actorTypes;
    
    public BaseAbility Stage => _stage;
    public StageResult Required => _required;
    public ActorType ActorTypes => _actorTypes;
}
