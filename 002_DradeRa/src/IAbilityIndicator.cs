/// <summary>
/// Ability indicator contract: show it, cancel it, or resize it by IndicatorSize.
/// </summary>
public interface IAbilityIndicator
{
    void Indicate();
    void Cancel();
    void SetSize(IndicatorSize size);
}
