/// <summary>
/// Visibility rule that always asks RangeDisplay to fade the display in.
/// </summary>
public class ShowAlwaysRangeDisplayVisibility : AbstractRangeDisplayVisibility
{
	public ShowAlwaysRangeDisplayVisibility(RangeDisplay rangeDisplay) : base(rangeDisplay)
	{
	}

	public override bool IsVisible()
	{
		return true;
	}
}
