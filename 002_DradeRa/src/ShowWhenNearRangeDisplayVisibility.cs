/// <summary>
/// Visibility rule keyed on behaviour type. StayInside shows the display only while the target's
/// distance from the owner is within the range of its own IRangeDisplayValue, which can differ from
/// the display's range. StayOutside always shows it, and any other type hides it. Distance and
/// range both pass through EasingUtil.EspaceUniToLol.
/// </summary>
public class ShowWhenNearRangeDisplayVisibility : AbstractRangeDisplayVisibility
{
	private VisibilityBehaviourType _behaviourType;
	private Actor                   _target;
	private Actor                   _owner;
	private IRangeDisplayValue      _rangeValue;

	public ShowWhenNearRangeDisplayVisibility(RangeDisplay rangeDisplay, Actor owner, Actor target,
		VisibilityBehaviourType behaviourType, IRangeDisplayValue rangeValue) : base(rangeDisplay)
	{
		_owner = owner;
		_target = target;
		_behaviourType = behaviourType;
		_rangeValue = rangeValue;
	}

	public override bool IsVisible()
	{
		switch (_behaviourType)
		{
			case VisibilityBehaviourType.StayInside:
				return IsInsideRange();
			case VisibilityBehaviourType.StayOutside:
				return true;
			default:
				return false;
		}
	}
	

	private bool IsInsideRange()
	{
		float distance = _rangeDisplay.GetDistanceToTarget(_owner, _target);
		int rangeInLolUnit = EasingUtil.EspaceUniToLol(_rangeValue.GetRange());
		// True when the distance is within the range.
		return distance <= rangeInLolUnit;
	}
}
