/// <summary>
/// Represents the implementation of ICasteableInputHandler for a channeling cast.
/// </summary>
public class ChannelingCastInputHandler : AbstractCasteableInputHandler
{
    public override void OnKeyPressedSmartCast(CastData castData)
    {
        _casteable.SpellCaster.StartChanneling(_casteable);
    }

    /// <summary>
    /// The first press starts channeling; a press while already channeling performs the channeled
    /// cast with this press's data.
    /// </summary>
    public override void OnKeyPressed(CastData castData)
    {
        if (!_casteable.SpellCaster.IsChanneling)
        {
            _casteable.SpellCaster.StartChanneling(_casteable);
            return;
        }
        _casteable.SpellCaster.StartChannelingCast(_casteable, castData);
    }

    /// <summary>
    /// In smart cast, the press starts channeling and the release casts, so one hold-and-release
    /// does both steps.
    /// </summary>
    public override void OnKeyReleasedSmartCast(CastData castData)
    {
        _casteable.SpellCaster.StartChannelingCast(_casteable, castData);
    }

    public override void OnKeyReleased(CastData castData)
    {
    }
}
