using Newtonsoft.Json;
using System;
using System.IO;
using Debug = UnityEngine.Debug;

namespace Companion
{
    /// <summary>
    /// What the companion has written about itself.
    ///
    /// <para>
    /// This is what stops every consumer from guessing where the companion executable lives.
    /// </para>
    ///
    /// <para>
    /// A game that finds no state file does nothing companion-related.
    /// </para>
    /// </summary>
    public class CompanionState
    {
        public int Version { get; set; }

        public string CompanionVersion { get; set; } = string.Empty;

        public string ExecutablePath { get; set; } = string.Empty;

        /// <summary>
        /// Whether the companion itself currently holds the login entry.
        /// </summary>
        public bool AutostartEnabled { get; set; }


        /// <summary>
        /// Whether the executable it names is actually present.
        ///
        /// A `companion.json` can outlive the install it described, so a consumer must check
        /// this, not only <see cref="Load"/> returning something.
        /// </summary>
        public bool HasExecutable
        {
            get
            {
                // An empty path means no executable, without touching the file system.
                if (string.IsNullOrEmpty(ExecutablePath))
                {
                    return false;
                }

                try
                {
                    // Checked on every access, so the answer follows the disk rather than the
                    // moment of Load.
                    return File.Exists(ExecutablePath);
                }
                catch (Exception exception)
                {
                    Debug.LogWarning(">>>CompanionState: Could not check '" + ExecutablePath + "'. " + exception.Message);
                    return false;
                }
            }
        }


        /// <summary>
        /// Null when the state file is absent, blank, or unparseable.
        /// </summary>
        public static CompanionState? Load()
        {
            var json = CompanionPaths.ReadAllTextOrNull(CompanionPaths.StatePath);
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                // JSON fields that are missing keep their defaults. A file containing just null
                // returns null here.
                return JsonConvert.DeserializeObject<CompanionState>(json);
            }
            catch (JsonException exception)
            {
                Debug.LogWarning(">>>CompanionState: Could not parse the state file. " + exception.Message);
                return null;
            }
        }
    }
}
