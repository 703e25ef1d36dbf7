/// <summary>
/// Decides which assured basics a training start resets and which it keeps.
/// </summary>
public enum TrainingStartKind
{
fresh, // First time in a series (not Start pressed): reset cumulative assured basics back to the saved assured survival level.
routineStart, // Starting a fresh routine (Start pressed): reset assured basics only in training mode.
retry, // From Results Retry; keep assured basics persisted.
nextInRoutine, // Routine step: keep cumulative assured basics.
/// <summary>
/// levelChange either resets or clamps, depending on the assured survival state.
/// </summary>
levelChange // Level up/down: reset basics OR clamp, depending on assured survival state.
}
