/*
 * Removes characters the platform forbids in file names from a string, then trims surrounding
 * whitespace; null or empty input is returned unchanged.
 */
using System.IO;
using System.Linq;
using UnityEngine;

public static class FileUtilities
{
    public static string SanitizePathComponent(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        var invalidChars = Path.GetInvalidFileNameChars();
        var sanitized = new string(value.Where(c => !invalidChars.Contains(c)).ToArray());

        // Trim leading/trailing whitespace to avoid leading-space bugs
        return sanitized.Trim();
    }
}
