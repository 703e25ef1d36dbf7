/// <summary>
/// Effect application strategy per buff name:
/// - UNIQUE: one instance globally (e.g. SpellShield, Ghost)
/// - STACKEABLE: one shared instance per target, multiple applications merged (e.g. Slow)
/// - STACKEABLE_INSTANCE: separate instance per application source (e.g. Burn/Bleed)
/// </summary>
public enum BuffApplicationType
{
    /// <summary>
    /// UNIQUE is 0, so an unset application type means one global instance.
    /// </summary>
    UNIQUE,
    STACKEABLE,
    STACKEABLE_INSTANCE
}
