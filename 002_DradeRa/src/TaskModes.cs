/// <summary>
/// Three task modes; TRAINING is 0, the default when unset.
/// </summary>
public enum TaskModes
{
    TRAINING,
    SURVIVAL,
    CUSTOM
}
