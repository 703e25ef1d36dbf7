/// <summary>
/// Range read from a FloatLogaritmic on each call; a plain float is wrapped in a new one. It never
/// raises OnRangeUpdated.
/// </summary>
public class RangeDisplayFloat : IRangeDisplayValue
{
	private FloatLogaritmic _range;
	
	public Delegates.VoidFloatDelegate OnRangeUpdated { get; set; }

	public RangeDisplayFloat(float range)
	{
		_range = new FloatLogaritmic(range, null);
	}
	
	public RangeDisplayFloat(FloatLogaritmic range)
	{
		_range = range;
	}
	
	public float GetRange()
	{
		return _range.GetValue();
	}
}
