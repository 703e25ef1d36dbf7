/// <summary>
/// Represents the implementation of ICasteableInputHandler for a single cast.
/// </summary>
public class SingleCastInputHandler : AbstractCasteableInputHandler
{
    /// <summary>
    /// Smart cast fires at once on press with the given data.
    /// </summary>
    public override void OnKeyPressedSmartCast(CastData castData)
    {
        _casteable.SpellCaster.StartCasting(_casteable, castData);
    }

    /// <summary>
    /// A normal press only starts the targeting indicator, and the release handler is empty, so
    /// this handler never starts the cast for a normal press.
    /// </summary>
    public override void OnKeyPressed(CastData castData)
    {
        _casteable.SpellCaster.InputController.StartIndicating(_casteable);
    }

    public override void OnKeyReleasedSmartCast(CastData castData)
    {
    }

    public override void OnKeyReleased(CastData castData)
    {

    }
}
