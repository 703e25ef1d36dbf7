/// <summary>
/// Base for the visibility rules that RangeDisplay asks each rendered frame; the parameterless
/// constructor leaves _rangeDisplay null.
/// </summary>
public abstract class AbstractRangeDisplayVisibility : IRangeDisplayVisibility
{
	protected RangeDisplay _rangeDisplay;

	public abstract bool IsVisible();

	protected AbstractRangeDisplayVisibility(RangeDisplay rangeDisplay)
	{
		_rangeDisplay = rangeDisplay;
	}

	protected AbstractRangeDisplayVisibility()
	{
	}
}
