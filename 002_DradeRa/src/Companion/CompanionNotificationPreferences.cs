/*
 * Keeps the companion notification switches in memory and writes the whole file back on every
 * change. Load fills a PreferencesFile, keeping an empty one, which means everything enabled, when
 * the file is missing, blank or unparseable. Any id not found in a map counts as enabled, so only
 * switched-off entries are stored. A notification is on only when both its group and its own rule
 * are on, and unrecognised fields survive a save through the extension data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace Companion
{
    /// <summary>
    /// The companion switches.
    ///
    /// The companion keeps a file of its own, shared by every profile, so the screen owns
    /// that file directly. Written atomically so the companion never reads it half-written.
    /// </summary>
    public class CompanionNotificationPreferences
    {
        /// <summary>
        /// A null or empty group id counts as enabled, so an ungrouped notification depends only on
        /// its own rule.
        /// </summary>
        public bool IsGroupEnabled(string groupId)
        {
            return string.IsNullOrEmpty(groupId)
                || !_file.Groups.TryGetValue(groupId, out var enabled)
                || enabled;
        }

        public bool IsEnabledByItself(string notificationId)
        {
            return string.IsNullOrEmpty(notificationId)
                || !_file.Rules.TryGetValue(notificationId, out var enabled)
                || enabled;
        }

        /// <summary>
        /// E.g. group "x" switched off with its notification left on gives false.
        /// </summary>
        public bool IsEnabled(string notificationId, string groupId)
        {
            return IsGroupEnabled(groupId) && IsEnabledByItself(notificationId);
        }

        /// <summary>
        /// Returns whether the save succeeded; an empty id returns false without touching the file.
        /// </summary>
        public bool SetGroup(string groupId, bool enabled)
        {
            return Set(_file.Groups, groupId, enabled);
        }

        public bool SetNotification(string notificationId, bool enabled)
        {
            return Set(_file.Rules, notificationId, enabled);
        }

        public static CompanionNotificationPreferences Load()
        {
            var preferences = new CompanionNotificationPreferences();
            var json = CompanionPaths.ReadAllTextOrNull(CompanionPaths.PreferencesPath);

            if (string.IsNullOrWhiteSpace(json))
            {
                return preferences;
            }

            try
            {
                // JSON null deserializes to null, which keeps the empty, all-enabled file.
                var deserialized = JsonConvert.DeserializeObject<PreferencesFile>(json);
                if (deserialized != null)
                {
                    preferences._file = deserialized;
                }
            }
            catch (JsonException exception)
            {
                // After a parse failure the next Set writes a fresh file holding only that one
                // change, replacing the unreadable content.
                Debug.LogWarning(">>>CompanionNotificationPreferences: Could not parse the preferences. " + exception.Message);
            }

            return preferences;
        }


        // Only switched-off entries are written, and a switch returning to enabled removes its line.
        private bool Set(Dictionary<string, bool> map, string id, bool enabled)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            if (enabled)
            {
                map.Remove(id);
            }
            else
            {
                // Switching off and back on leaves the map without the id, the same as never set.
                map[id] = false;
            }

            // Saves even when the map did not change, e.g. enabling an id that was never stored.
            return Save();
        }

        private bool Save()
        {
            // Every save stamps the current version, whatever version was read.
            _file.Version = CURRENT_VERSION;

            try
            {
                var json = JsonConvert.SerializeObject(_file, Formatting.Indented);
                // Returns false when the data directory is unknown, since the path is then empty.
                return CompanionPaths.WriteAtomic(CompanionPaths.PreferencesPath, json);
            }
            catch (Exception exception)
            {
                Debug.LogError(">>>CompanionNotificationPreferences: Failed to save. " + exception.Message);
                return false;
            }
        }

        public const int CURRENT_VERSION = 1;

        /// <summary>
        /// Starts empty so a Load that reads nothing still answers enabled for every id.
        /// </summary>
        private PreferencesFile _file = new PreferencesFile();

        private class PreferencesFile
        {
            public int Version { get; set; } = CURRENT_VERSION;
            /// <summary>
            /// Ordinal comparers make id lookups case-sensitive.
            /// </summary>
            public Dictionary<string, bool> Groups { get; set; } = new Dictionary<string, bool>(StringComparer.Ordinal);
            public Dictionary<string, bool> Rules { get; set; } = new Dictionary<string, bool>(StringComparer.Ordinal);

            /// <summary>
            /// Anything in the file that this build does not know.
            ///
            /// Without this, saving any switch would silently erase those entries.
            /// </summary>
            [JsonExtensionData]
            public IDictionary<string, JToken>? Unknown { get; set; }
        }
    }
}
