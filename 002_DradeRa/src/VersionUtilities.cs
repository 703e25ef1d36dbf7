/*
 * Version strings are split on "_": the part before it must be three dot-separated integers, and
 * the part after is a tag. RemoveSufixes, AddSufix and IsVersionTaggedAs all validate first and
 * return the input, or false, on failure. IsCurrentVersionUpToDate compares Application.version
 * against a fetched version figure by figure. The build type is fixed to Live, so
 * IsDevelopmentBuild returns false.
 */
using System;
using UnityEngine;

/// <summary>
/// Utilities for asserting a version string is valid and for comparing it.
/// Versions should follow the form Major.Minor.SubMinor_SUFFIX
/// where SUFFIX is optional.
/// <para />
/// SUFFIX has two forms:
/// <br />-Dev: Development version
/// <br />-Beta: Beta version
/// </summary>
public static class VersionUtilities
{
    #region Constants

    public const string DEVELOPMENT_SUFIX = "Dev";
    public const string BETA_SUFIX = "Beta";

    #endregion Constants

    #region Public Methods

    public static bool IsValidVersionFormat(string version)
    {
        bool valid = true;

        // Only the text before the first "_" is checked. "1.2.3_Dev" and "1.2.3_x_y" both pass,
        // while "1.2" fails the three-figure count.
        string[] devTagSplit = version.Split("_");
        string[] versionFigures = devTagSplit[0].Split(".");
        valid &= versionFigures.Length == 3;
        foreach (var versionFigure in versionFigures)
        {
            valid &= int.TryParse(versionFigure, out _);
        }

        if (!valid)
        {
            Debug.LogError($">>>VersionUtilities: VersionValidation: Version {version} is not in a valid format");
        }

        return valid;
    }

    /// <summary>
    /// Expects digits only between the dots; int.Parse throws on any other text.
    /// </summary>
    private static int[] VersionToInts(string version)
    {
        string[] versionFigures = version.Split(".");

        int[] versionInt = new int[versionFigures.Length];
        for (int i = 0; i < versionFigures.Length; i++)
        {
            versionInt[i] = int.Parse(versionFigures[i]);
        }

        return versionInt;
    }

    /// <summary>
    /// Recovers the regular version stripping any possible suffix.
    /// </summary>
    /// <returns>Recovered version</returns>
    public static string RemoveSufixes(string version)
    {
        if (!IsValidVersionFormat(version))
        {
            return version;
        }

        return version.Split("_")[0];
    }

    public static string AddSufix(string version, string sufix)
    {
        if (!IsValidVersionFormat(version))
        {
            return version;
        }
        // Only an exact single "_Dev" or "_Beta" tag blocks appending. A version such as
        // "1.2.3_RC" still gets a second tag.
        if (IsVersionTaggedAs(version, BETA_SUFIX) || IsVersionTaggedAs(version, DEVELOPMENT_SUFIX))
        {
            Debug.Log($">>>Version already has a sufix.");
            return version;
        }

        return version += $"_{sufix}";
    }

    public static bool IsDevelopmentBuild()
    {
        return GetCurrentBuildMode() == "Development";
    }

    public static string GetCurrentBuildMode()
    {
        return GetCurrentBuildType().ToString();
    }

    public static BuildType GetCurrentBuildType()
    {
        // Always Live, so GetCurrentBuildMode yields "Live" and IsDevelopmentBuild compares "Live"
        // with "Development".
        return BuildType.Live;
    }

    private static bool IsVersionTaggedAs(string version, string tag)
    {
        if (!IsValidVersionFormat(version))
        {
            return false;
        }

        bool containsTag = false;
        string[] split = version.Split("_");

        // A version with no tag, or with more than one "_", reports no tag.
        if (split.Length == 2)
        {
            containsTag = split[1] == tag;
        }

        return containsTag;
    }

    /// <summary>
    /// Strips the tag the same way RemoveSufixes does, but does not validate first.
    /// </summary>
    static string ClearDevTag(string version)
    {
        return version.Split("_")[0];
    }

    /// <summary>
    /// Checks the version we are on, with the newly obtained version.
    /// </summary>
    /// <param name="newVersionString"></param>
    /// <returns>True if we reached the recommended version.</returns>
    public static bool IsCurrentVersionUpToDate(string newVersionString)
    {
        if (Application.version == newVersionString)
        {
            return true;
        }
        // An unreadable fetched version is treated as no reason to update.
        if (IsValidVersionFormat(newVersionString) == false)
        {
            return true;
        }

        var currentVersion = VersionToInts(ClearDevTag(Application.version));
        var newVersion = VersionToInts(ClearDevTag(newVersionString));

        bool isUpToDate = true;
        // The first figure that differs decides the result. Current 1.4.0 against new 1.3.9 stops
        // at 4 > 3 and is up to date, while 1.2.3 against 1.3.0 is not. Equal figures, such as
        // 1.2.3_Dev against 1.2.3, run through the loop and stay up to date.
        for (int i = 0; i < currentVersion.Length; i++)
        {
            var currentFigure = currentVersion[i];
            var newFigure = newVersion[i];

            if (currentFigure > newFigure)
            {
                break;
            }
            else if (currentFigure < newFigure)
            {
                isUpToDate = false;
                break;
            }
        }

        return isUpToDate;
    }

    #endregion Public Methods
}
