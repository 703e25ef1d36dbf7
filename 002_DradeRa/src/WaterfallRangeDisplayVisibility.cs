/// <summary>
/// Visibility rule that shows the display while the target is no farther than the outermost
/// waterfall band plus the display's converted range. This is the same bound at which
/// WaterfallRangeDisplayColor stops returning band colors; with no bands only the base range
/// counts.
/// </summary>
public class WaterfallRangeDisplayVisibility : AbstractRangeDisplayVisibility
{
    private WaterfallRangeDisplayColor _waterfall;
    private Actor                      _owner;
    private Actor                      _target;

    public WaterfallRangeDisplayVisibility(RangeDisplay         rangeDisplay, Actor owner, Actor target,
                                           WaterfallRangeDisplayColor waterfall) : base(rangeDisplay)
    {
        _owner = owner;
        _target = target;
        _waterfall = waterfall;
    }
 
    public override bool IsVisible()
    {
        return IsInsideRange();
    }

    private bool IsInsideRange()
    {
        float lastColorRange = _waterfall.GetColorOnRangeWaterfallCount() > 0 ? _waterfall.GetLastColorRange() : 0.0f;
        
        return _rangeDisplay.GetDistanceToTarget(_owner, _target) <= lastColorRange + EasingUtil.EspaceUniToLol(_rangeDisplay.GetRange());
    }
}
