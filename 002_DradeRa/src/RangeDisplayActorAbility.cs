/// <summary>
/// Supplies a fixed range: the hit range of the actor's ability of the given type, read once in the
/// constructor. It never raises OnRangeUpdated.
/// </summary>
public class RangeDisplayActorAbility : IRangeDisplayValue
{
	public Delegates.VoidFloatDelegate OnRangeUpdated { get; set; }
	private ChampionController _actor;
	private float              _abilityRange;
	
	public RangeDisplayActorAbility(ChampionController actor, AbilityType abilityType)
	{
		_actor = actor;
		BaseAbility ability = _actor.SpellCasterManager.GetAbility(abilityType);
		_abilityRange = ability.RangeHandler.GetRangeToHit();
	}
	
	public float GetRange()
	{
		return _abilityRange;
	}
}
