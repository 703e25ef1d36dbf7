/// <summary>
/// A component that is handed a BaseCasteable through SetCasteable.
/// </summary>
public interface ICasteableComponent
{
    void SetCasteable(BaseCasteable casteable);
}
