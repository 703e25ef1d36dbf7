/// <summary>
/// Reports the actor's gameplay attack range, read on each call, and raises OnRangeUpdated with it
/// whenever the actor's resolved stats change.
/// </summary>
public class RangeDisplayActorAttack : IRangeDisplayValue
{
	public Delegates.VoidFloatDelegate OnRangeUpdated { get; set; }
	private Actor _actor;
	
	public RangeDisplayActorAttack(Actor actor)
	{
		_actor = actor;
		_actor.OnActorResolvedStatsChanged += () =>
		{
			OnRangeUpdated?.Invoke(GetRange());
		};
	}
	public float GetRange()
	{
		return _actor.GetGameplayAttackRange();
	}
}
