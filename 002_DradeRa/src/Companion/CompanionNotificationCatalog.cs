using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;

namespace Companion
{
    /// <summary>
    /// The notifications the companion knows about, for the companion-switches screen.
    /// </summary>
    public class CompanionNotificationCatalog
    {
        public int Version { get; set; }

        public string CompanionVersion { get; set; } = string.Empty;

        public List<CatalogGroup> Groups { get; set; } = new List<CatalogGroup>();
        public List<CatalogEntry> Notifications { get; set; } = new List<CatalogEntry>();

        /// <summary>
        /// True when there is nothing worth showing.
        ///
        /// A catalog that names no notifications is read as no catalog at all - the caller's
        /// fallback then applies.
        /// </summary>
        public bool IsEmpty
        {
            // Groups are not counted, because a group with no notifications is never shown anyway.
            get { return Notifications == null || Notifications.Count == 0; }
        }


        public static CompanionNotificationCatalog Load()
        {
            // The companion's own catalog first; a readable one is also cached.
            var json = CompanionPaths.ReadAllTextOrNull(CompanionPaths.CatalogPath);
            // A non-null result means the file existed and could be read, even if its text is
            // blank.
            if (json != null)
            {
                var fromCompanion = Parse(json);
                if (fromCompanion != null)
                {
                    // The cache is written only after a successful parse, so it only ever holds a
                    // catalog that parsed to at least one notification. A failed cache write does
                    // not change the result.
                    CompanionPaths.WriteAtomic(CompanionPaths.CachedCatalogPath, json);
                    return fromCompanion;
                }

                // Present but unreadable - say so, and do not silently substitute the cached
                // copy.
                Debug.LogWarning(">>>CompanionNotificationCatalog: The companion's catalog is unreadable - showing nothing rather than a stale list. " + CompanionPaths.CatalogPath);
                // A present but unusable catalog, including one that names no notifications, ends
                // here without trying the cache.
                return null;
            }

            // No companion catalog: fall back to the last catalog it left us.
            var cached = Parse(CompanionPaths.ReadAllTextOrNull(CompanionPaths.CachedCatalogPath));
            if (cached != null)
            {
                Debug.Log(">>>CompanionNotificationCatalog: No companion catalog at " + CompanionPaths.CatalogPath + " - falling back to the cached copy.");
                return cached;
            }

            return null;
        }

        private static CompanionNotificationCatalog Parse(string json)
        {
            // Null, empty and whitespace-only text all mean no catalog. This also covers a cache
            // file that is absent.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                var catalog = JsonConvert.DeserializeObject<CompanionNotificationCatalog>(json);
                // A catalog with no notifications is rejected like a parse failure. When it comes
                // from the companion, Load returns null.
                return catalog == null || catalog.IsEmpty ? null : catalog;
            }
            catch (JsonException exception)
            {
                Debug.LogWarning(">>>CompanionNotificationCatalog: Could not parse the catalog. " + exception.Message);
                return null;
            }
        }

        /// <summary>
        /// The groups sorted by their order, each with the notifications under it. Groups with
        /// no notifications are skipped.
        /// </summary>
        public IEnumerable<KeyValuePair<CatalogGroup, List<CatalogEntry>>> GroupsInOrder()
        {
            // This sorts the stored Groups list in place, so its order stays changed after the
            // call. List.Sort is not stable, so groups with equal Order may come out in any order.
            Groups.Sort((left, right) => left.Order.CompareTo(right.Order));

            foreach (var group in Groups)
            {
                // Ids are compared exactly. A notification whose Group names no listed group
                // appears neither here nor in Ungrouped.
                var inGroup = Notifications.FindAll(entry => entry.Group == group.Id);
                if (inGroup.Count > 0)
                {
                    yield return new KeyValuePair<CatalogGroup, List<CatalogEntry>>(group, inGroup);
                }
            }
        }

        /// <summary>
        /// Notifications that belong to no group.
        /// </summary>
        public List<CatalogEntry> Ungrouped()
        {
            // Only a null or empty Group counts as ungrouped. An unknown group id does not.
            return Notifications.FindAll(entry => entry.IsUngrouped);
        }


        public class CatalogGroup
        {
            public string Id { get; set; } = string.Empty;
            public string TitleKey { get; set; } = string.Empty;
            public string DescriptionKey { get; set; } = string.Empty;
            public int Order { get; set; }
        }

        public class CatalogEntry
        {
            public string Id { get; set; } = string.Empty;
            public string Group { get; set; } = string.Empty;
            public string TitleKey { get; set; } = string.Empty;
            public string DescriptionKey { get; set; } = string.Empty;
            /// <summary>
            /// A notification that omits this field is treated as enabled by default.
            /// </summary>
            public bool DefaultEnabled { get; set; } = true;

            public bool IsUngrouped
            {
                get { return string.IsNullOrEmpty(Group); }
            }
        }
    }
}
