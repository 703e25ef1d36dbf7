/// <summary>
/// Reasons a generated level can fail, from a missing generation target to a failed fetch.
/// </summary>
public enum GeneratedLevelFailure
{
    missingGenerationTarget,
    missingLevelDocument,
    invalidGenerationTarget,
    fetchFailed
}
