using System;
using System.IO;
using Debug = UnityEngine.Debug;

namespace Companion
{
    /// <summary>
    /// Where the Companion keeps the files this game reads.
    /// </summary>
    public static class CompanionPaths
    {
        public const string CATALOG_FILE = "catalog.json";
        public const string PREFERENCES_FILE = "notification-prefs.json";
        public const string STATE_FILE = "companion.json";


        /// <summary>
        /// The companion's working directory, or empty when the platform will not say where it is.
        /// </summary>
        ///
        /// <remarks>
        /// Never a relative path. Callers treat an empty answer as "no companion".
        /// </remarks>
        public static string DataDirectory
        {
            get
            {
                try
                {
                    // This can be empty on platforms that have no such folder.
                    var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(localAppData))
                    {
                        return string.Empty;
                    }

                    // For example, this gives <LocalApplicationData>/JalteLio/Companion.
                    return Path.Combine(localAppData, "JalteLio", "Companion");
                }
                catch (Exception exception)
                {
                    Debug.LogWarning(">>>CompanionPaths: Could not resolve the companion data directory. " + exception.Message);
                    return string.Empty;
                }
            }
        }

        public static string CatalogPath
        {
            get { return Combine(CATALOG_FILE); }
        }

        public static string PreferencesPath
        {
            get { return Combine(PREFERENCES_FILE); }
        }

        public static string StatePath
        {
            get { return Combine(STATE_FILE); }
        }

        /// <summary>
        /// Where this game keeps its own copy of the catalog.
        ///
        /// Shows the last known switches when the companion's catalog is missing. Only a copy:
        /// a cache write failure is never fatal.
        /// </summary>
        public static string CachedCatalogPath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "companion-catalog.json"); }
        }

        private static string Combine(string fileName)
        {
            var dataDirectory = DataDirectory;
            // An empty directory yields an empty path. ReadAllTextOrNull and WriteAtomic both
            // treat an empty path as nothing to do.
            return string.IsNullOrEmpty(dataDirectory) ? string.Empty : Path.Combine(dataDirectory, fileName);
        }


        /// <summary>
        /// Writes via a temp file and swaps it in, so a reader never catches a half-done write.
        /// </summary>
        public static bool WriteAtomic(string path, string contents)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // The temp file sits beside the target, so the move stays within one directory.
            var tempPath = path + ".tmp";

            try
            {
                var directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory))
                {
                    // The directory is created on the first write, if needed.
                    Directory.CreateDirectory(directory);
                }

                File.WriteAllText(tempPath, contents);

                // File.Move with two arguments throws when the destination exists, so the old file
                // is deleted first. Between the delete and the move, a reader finds no file and
                // falls back.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                File.Move(tempPath, path);
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError(">>>CompanionPaths: Failed to write '" + path + "'. " + exception.Message);

                // Removing the temp file is best-effort, and any failure here is ignored.
                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Null when the file is absent or unreadable - both of which mean "use the fallback".
        /// </summary>
        public static string? ReadAllTextOrNull(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                // An absent file returns null without logging. Only a read that throws is logged.
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
            catch (Exception exception)
            {
                Debug.LogWarning(">>>CompanionPaths: Failed to read '" + path + "'. " + exception.Message);
                return null;
            }
        }
    }
}
