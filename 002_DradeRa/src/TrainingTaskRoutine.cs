/// <summary>
/// Routine task kinds; None is 0, the default for unset fields.
/// </summary>
public enum TrainingTaskRoutine
{
    None,

    GenericWarmUp,

    Warmup,

    Microgame,

    MicrogamePro
}
