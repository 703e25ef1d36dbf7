/*
 * Records the running player's executable path and a given player key in PlayerPrefs for another
 * app to read. Publish runs both writers in turn. Each writer returns early on an unsupported
 * platform or an empty value. It writes and saves only when the stored value differs, and it logs
 * rather than throws any exception raised inside its try block.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Publishes the player .exe path and the cached player key under PlayerPrefs keys
/// for use by the companion app.
/// </summary>
public static class CompanionHandshake
{
    public static void Publish(string playerKey)
    {
        WriteAppPath();
        WriteCachedPlayerKey(playerKey);
    }

    public static void WriteAppPath()
    {
        // Only a built Windows player writes its path, while the key writer also accepts the
        // Windows editor.
        if (Application.platform != RuntimePlatform.WindowsPlayer)
        {
            return;
        }

        try
        {
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                // MainModule may be null, so the path can come back null and is rejected below.
                string exePath = currentProcess.MainModule?.FileName;

                if (string.IsNullOrEmpty(exePath))
                {
                    Debug.LogWarning(">>>CompanionHandshake: Could not resolve the player exe path.");
                    return;
                }

                // GetString returns an empty string for a missing key, so on a first run a real
                // path is always written.
                if (PlayerPrefs.GetString("companionAppExePath") == exePath)
                {
                    return;
                }

                PlayerPrefs.SetString("companionAppExePath", exePath);
                PlayerPrefs.Save();
                Debug.Log(">>>CompanionHandshake: Published player path for the companion: " + exePath);
            }
        }
        catch (Exception exception)
        {
            Debug.LogError(">>>CompanionHandshake: Failed to publish the player path. " + exception.Message);
        }
    }

    public static void WriteCachedPlayerKey(string playerKey)
    {
        if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
        {
            return;
        }

        try
        {
            if (string.IsNullOrEmpty(playerKey))
            {
                Debug.LogWarning(">>>CompanionHandshake: No player key to publish.");
                return;
            }

            if (PlayerPrefs.GetString("companionCachedPlayerKey") == playerKey)
            {
                return;
            }

            PlayerPrefs.SetString("companionCachedPlayerKey", playerKey);
            PlayerPrefs.Save();
            Debug.Log(">>>CompanionHandshake: Published player key for the companion.");
        }
        catch (Exception exception)
        {
            Debug.LogError(">>>CompanionHandshake: Failed to publish the player key. " + exception.Message);
        }
    }
}
