/// <summary>
/// Six health section keys, from PSYCHOLOGY at 0 through POSTURE at 5.
/// </summary>
public enum HealthSection
{
    PSYCHOLOGY,
    NUTRITION,
    PHYSICAL_TRAINING,
    VISION,
    BREAK,
    POSTURE,
}
