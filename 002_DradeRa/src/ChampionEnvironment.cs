/*
 * Maps the current build type to the lowest release stage that should be visible, treating any
 * unlisted build type as Live.
 */
using TMPro;
using UnityEngine;

public static class ChampionEnvironment
{
    public static ReleaseStage MinVisibleStage()
    {
        return VersionUtilities.GetCurrentBuildType() switch
        {
            BuildType.Development => ReleaseStage.Dev,
            BuildType.Beta => ReleaseStage.Beta,
            BuildType.Live => ReleaseStage.Live,
            _ => ReleaseStage.Live
        };
    }
}
