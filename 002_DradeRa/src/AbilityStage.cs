/*
 * Serializable settings for one stage of a chained ability: the ability it runs, how the chain
 * moves past it, where it is cast from and at, the conditions that gate it and what happens when
 * they fail, the animation key raised when it starts, how long an AtEnd stage may take, and what
 * happens on interrupt. Every field is private and set in the inspector, and each is read back
 * through a get-only property, so other code can read a stage but not change it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AbilityStage
{
    /// <summary>
    /// Starting value of _timeout, so a newly added stage gives up after five seconds unless the
    /// inspector sets another value; per the tooltip, 0 turns the limit off.
    /// </summary>
    private const float DEFAULT_TIMEOUT = 5.0f;

    [SerializeField]
    private BaseAbility _ability;

    [SerializeField]
    [Tooltip("AtEnd waits for the stage to report it resolved before moving on. "
       + "Deferred leaves it running and moves on in the same frame. "
       + "AfterDelay moves on once Delay has passed, whether the stage resolved or not.")]
    private StageAdvanceMode _advance;
    [SerializeField]
    private float _delay;
    [SerializeField]
    [Tooltip("Deferred stages only: ends the stage when the chain closes instead of "
       + "letting it run its own lifetime out. On for an area that sweeps along a "
       + "dash, off for one meant to linger behind after the ability is over.")]
    private bool _endsWithChain;

    [SerializeField]
    [Tooltip("Where the stage is cast from and at. CasterCurrentPosition re-reads the "
       + "caster the moment the stage starts, which is what an area dropped where a "
       + "dash landed needs.")]
    private StageCastOrigin _castOrigin;
    [SerializeField]
    [Tooltip("StageHitTarget only: the earlier stage whose last matching hit the "
       + "stage is cast at.")]
    private BaseAbility _targetSource;
    [SerializeField]
    [Tooltip("StageHitTarget only: the actor types that count as a target. None "
       + "takes any.")]
    private ActorType _targetActorTypes = ActorType.Champion;
    [SerializeField]
    [Tooltip("StageHitTarget only: League units past the target, along the line "
       + "from the caster to it.")]
    private float _targetOffset;

    /// <summary>
    /// Starts as an empty list, so a new stage has a list rather than null to read through
    /// Conditions.
    /// </summary>
    [SerializeField]
    [Tooltip("All of them must hold when the stage's turn comes. A stage still running "
       + "counts what it has done so far, and a stage that never ran satisfies none of "
       + "them.")]
    private List<StageCondition> _conditions = new List<StageCondition>();
    [SerializeField]
    private StageConditionFailPolicy _onConditionFailed;
    
    [SerializeField]
    [Tooltip("Raised as the animator's stage event when the stage starts. Empty plays "
       + "nothing.")]
    private string _animationKey;
    [SerializeField]
    [Tooltip("Seconds the chain waits for an AtEnd stage before reporting the broken "
       + "contract and aborting. 0 waits forever.")]
    private float _timeout = DEFAULT_TIMEOUT;
    [SerializeField]
    private StageInterruptPolicy _onInterrupt;

    public BaseAbility Ability => _ability;
    public StageAdvanceMode Advance => _advance;
    public float Delay => _delay;
    public bool EndsWithChain => _endsWithChain;
    public StageCastOrigin CastOrigin => _castOrigin;
    public BaseAbility TargetSource => _targetSource;
    public ActorType TargetActorTypes => _targetActorTypes;
    /// <summary>
    /// The stored offset stays in the unit it was authored in; each read converts it through
    /// EasingUtil.EspaceLolToUni, so callers get the converted value and should not convert it
    /// again.
    /// </summary>
    public float TargetOffset => EasingUtil.EspaceLolToUni(_targetOffset);
    /// <summary>
    /// Hands out the same list instance through a read-only interface rather than a copy, so
    /// callers are offered no Add or Remove through it.
    /// </summary>
    public IReadOnlyList<StageCondition> Conditions => _conditions;
    public StageConditionFailPolicy OnConditionFailed => _onConditionFailed;
    public string AnimationKey => _animationKey;
    public StageInterruptPolicy OnInterrupt => _onInterrupt;
    public float Timeout => _timeout;
}
