/// <summary>
/// Handles events created by input.
/// </summary>
public interface ICasteableInputHandler
{
    /// <summary>
    /// Represents the behaviour to execute when the casteable key has been pressed during smart cast usage.
    /// </summary>
    void OnKeyPressedSmartCast(CastData castData);

    /// <summary>
    /// Represents the behaviour to execute when the casteable key has been pressed during normal usage.
    /// </summary>
    void OnKeyPressed(CastData castData);

    /// <summary>
    /// Represents the behaviour to execute when the casteable key has been released during smart cast usage.
    /// </summary>
    void OnKeyReleasedSmartCast(CastData castData);

    /// <summary>
    /// Represents the behaviour to execute when the casteable key has been released during normal usage.
    /// </summary>
    void OnKeyReleased(CastData castData);
}

/// <summary>
/// Base for cast input handlers; SetCasteable must be called before any key callback, since every
/// override dereferences _casteable.
/// </summary>
public abstract class AbstractCasteableInputHandler : ICasteableInputHandler, ICasteableComponent
{
    protected BaseCasteable _casteable;

    public void SetCasteable(BaseCasteable casteable)
    {
        _casteable = casteable;
    }

    #region ICasteableInputHandler

    public abstract void OnKeyPressedSmartCast(CastData castData);

    public abstract void OnKeyPressed(CastData castData);

    public abstract void OnKeyReleasedSmartCast(CastData castData);

    public abstract void OnKeyReleased(CastData castData);

    #endregion
}
