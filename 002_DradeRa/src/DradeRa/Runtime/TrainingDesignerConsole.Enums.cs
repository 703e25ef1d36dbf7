/*
 * Nested types for the training designer console. A filter object passes the text of each string
 * change event to ApplyFilter. There are also enums for Firestore value formats, import item
 * states, key scope, match confidence and value kinds, and an UploadEntry struct that pairs a
 * display name with its Firestore key, bucket, design config, computed floats, scope and an
 * int-field flag.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        private sealed partial class EntryFilter
        {
            /// <summary>
            /// Uses the event's new value, not its previous one, so the filter follows the latest
            /// text typed.
            /// </summary>
            internal void OnFilterChanged(ChangeEvent<string> evt)
            {
                ApplyFilter(evt.newValue);
            }
        }

        private enum FirestoreFormat
        {
            FlatFloat,
            ExplicitParams
        }

        private enum ImportItemKind
        {
            Changed,
            Same,
            New,
            OnlyHere
        }

        private enum KeyScope
        {
            Shared,
            TrainingOnly,
            SurvivalOnly
        }

        private enum MatchConfidence
        {
            None,
            Manual,
            Remembered,
            Exact,
            Leaf,
            Normalized,
            Fuzzy
        }

        private struct UploadEntry
        {
            public string displayName;

            public string firestoreKey;

            public string firestoreBucket;

            public FieldDesignConfig config;

            public float[] computed;

            public KeyScope scope;

            public bool isIntField;
        }

        private enum ValueKind
        {
            Numeric,
            Boolean,
            Dropdown,
            Text
        }
    }
}
