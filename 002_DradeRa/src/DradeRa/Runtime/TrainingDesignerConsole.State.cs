/*
 * Holds the editing state of the training designer console, together with the data classes the
 * console's other partial files share. Loaded level data, survival data, per-field design settings
 * and collection entries are kept in string-keyed dictionaries. UI bookkeeping (row targets, entry
 * markers, filter text, preview callbacks) sits alongside them. Undo and pending-delete state also
 * live here, and EditorState bundles the main pieces into one object. The only behaviour is the
 * copy-from picker modal and two small mode helpers; the nested classes model history files,
 * snapshots, import mappings and an import session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        private string _selectedTrainingKey = "";
        /// <summary>
        /// Keyed by integer index, each value a string-keyed object map; TrainingSnapshot.levels
        /// and HistoryEntry.levels use the same per-level map shape.
        /// </summary>
        private readonly Dictionary<int, Dictionary<string, object>> _firestoreData
            = new Dictionary<int, Dictionary<string, object>>();
        /// <summary>
        /// Not readonly, unlike _firestoreData, so the whole map can be swapped rather than only
        /// cleared and refilled.
        /// </summary>
        private Dictionary<string, object> _survivalData = new Dictionary<string, object>();
        private readonly Dictionary<string, KeyScope> _scopeMap = new Dictionary<string, KeyScope>();
        private readonly List<(string moduleName, ValueOverride ov)> _syntheticSurvivalFields = new List<(string, ValueOverride)>();
        private string _activeVersionTag = "26.11.2";

        // Per-field design: constant override or log curve, with a level picker.
        private class FieldDesignConfig
        {
            /// <summary>
            /// Defaults to true, so a new config shows as "Fixed" through ModeLabel until switched
            /// to a log curve.
            /// </summary>
            public bool isConstant = true;
            public string constantValue = "";
            public float initial;
            /// <summary>
            /// Defaults to 1 while initial and logConstant default to 0.
            /// </summary>
            public float scaling = 1f;
            public float logConstant;
            /// <summary>
            /// Excluded from JSON, so a deserialized config always comes back with selectedLevel 0.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public int selectedLevel;
            /// <summary>
            /// Ten slots, matching the ten-element level arrays in TrainingSnapshot and
            /// SourceValue.
            /// </summary>
            public string[] levelValues = new string[10];
            public ValueKind kind = ValueKind.Text;
            public FirestoreFormat firestoreFormat;
            public string firestoreBucket;
            public bool isIntField;

            /// <summary>
            /// MemberwiseClone copies every field as is, which would leave both configs sharing one
            /// levelValues array. Re-cloning that array lets edits to one config's levels leave the
            /// other untouched; the remaining fields need no deep copy.
            /// </summary>
            public FieldDesignConfig Clone()
            {
                FieldDesignConfig clone = (FieldDesignConfig)MemberwiseClone();
                clone.levelValues = (string[])levelValues.Clone();
                return clone;
            }
        }

        private readonly Dictionary<string, FieldDesignConfig> _fieldConfigs
            = new Dictionary<string, FieldDesignConfig>();
        /// <summary>
        /// Ten ascending times, one per entry of _snapshotTimeFields, which has the same length.
        /// </summary>
        private readonly float[] _snapshotTimes = { 0f, 20f, 40f, 70f, 100f, 130f, 170f, 210f, 250f, 300f };
        private readonly TextField[] _snapshotTimeFields = new TextField[10];
        /// <summary>
        /// Starts at 10, which lies between the first two snapshot times (0 and 20).
        /// </summary>
        private float _currentPreviewTime = 10f;
        private readonly List<Action> _previewRefreshCallbacks = new List<Action>();
        private string _filterText = "";
        private readonly List<(VisualElement panel, VisualElement content, string label)> _allFieldRows
            = new List<(VisualElement, VisualElement, string)>();

        /// <summary>
        /// Three levels of keys: collection, then entry, then field, ending in a string value.
        /// ShowCopyFromPicker reads the second level as the entry names of a collection.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> _collectionData
            = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        // Per-level collection values for the active design (levelised fields only).
        private readonly Dictionary<string, Dictionary<string, Dictionary<string, string[]>>> _collectionLevelValues
            = new Dictionary<string, Dictionary<string, Dictionary<string, string[]>>>();
        private readonly Dictionary<string, string> _scalarImportTargets
            = new Dictionary<string, string>();

        /// <summary>
        /// One record per rendered field row; it keeps that row's dot, revert button and value
        /// label reachable after the row is built.
        /// </summary>
        private readonly List<RowTarget> _rowTargets = new List<RowTarget>();

        /// <summary>
        /// Like _rowTargets, but per collection entry rather than per field.
        /// </summary>
        private readonly List<EntryMarker> _entryMarkers = new List<EntryMarker>();
        private class RowTarget
        {
            public string configKey, label;
            public string field, coll, entry;          // collection entry fields
            public Type fieldType;
            public VisualElement row, dot;
            public Button revert;
            public Label valueLabel;
        }

        private class EntryMarker
        {
            public string coll, entry;
            public VisualElement dot;
            public Button revert;
        }

        private class EditorState
        {
            /// <summary>
            /// Bundles the main editing state into one object. pendingDeletes holds string arrays
            /// where _pendingEntryDeletes holds (coll, entry) tuples.
            /// </summary>
            public string tag;
            public string trainingKey;
            public Dictionary<string, FieldDesignConfig> fieldConfigs;
            public Dictionary<string, Dictionary<string, Dictionary<string, string>>> collectionData;
            public List<string[]> pendingDeletes;
            public float[] snapshotTimes;
        }

        /// <summary>
        /// A set, so marking the same collection entry for deletion twice keeps a single record.
        /// </summary>
        private readonly HashSet<(string coll, string entry)> _pendingEntryDeletes
            = new HashSet<(string, string)>();

        private Dictionary<string, string> _baselineConfigJson
            = new Dictionary<string, string>();

        /// <summary>
        /// Stored as plain strings, so each undo step must be serialized before it is pushed.
        /// </summary>
        private readonly List<string> _undoStack = new List<string>();

        private readonly Dictionary<string, string> _collectionEntryFilters
            = new Dictionary<string, string>();

        /// <summary>
        /// Three name suffixes for the parts of a log-curve field.
        /// </summary>
        private static readonly string[] LogSuffixes = { "InitialValue", "ScalingFactor", "ConstantValue" };
        // Operations for the bulk modifier.
        private static readonly List<string> BulkOps = new List<string> { "× multiply", "+ add", "= set" };

        private static string ModeLabel(bool isConst) => isConst ? "Fixed" : "Log";

        /// <summary>
        /// Fixed mode uses the muted secondary text colour; Log mode uses the accent colour.
        /// </summary>
        private static Color ModeColor(bool isConst) => isConst ? P.TextSecondary : P.Accent;

        // Modal picker over the other entries of the collection
        private void ShowCopyFromPicker(string coll, string target)
        {
            // Lists every entry of the collection except the target itself and any entry marked
            // for deletion. An unknown collection gives an empty list instead of an exception.
            List<string> others = _collectionData.TryGetValue(coll, out var entries)
                ? entries.Keys.Where(k => k != target && !IsPendingDelete(coll, k)).ToList()
                : new List<string>();
            // With nothing to copy from, only a status message is shown and no modal opens.
            if (others.Count == 0)
            {
                SetStatus("No other entries to copy from", P.TextDim);
                return;
            }
            // The backdrop comes back through the out parameter, and removing it from the
            // hierarchy is how both the entry buttons and Cancel close the modal.
            VisualElement card = BuildModalCard(P.Accent, true, null, out VisualElement backdrop);
            Label title = new Label($"Copy values into '{target}'")
                { style = { fontSize = 13, unityFontStyleAndWeight = FontStyle.Bold, color = P.Accent, marginBottom = 6 } };
            card.Add(title);
            card.Add(new Label("Every field of the picked entry overwrites this one. Undo reverts it.")
            {
                style = { fontSize = 11, color = P.TextSecondary, whiteSpace = WhiteSpace.Normal,
                    marginBottom = 10 }
            });
            ScrollView list = new ScrollView(ScrollViewMode.Vertical);
            list.style.maxHeight = EnumPickerListHeight;
            card.Add(list);
            foreach (string name in others)
            {
                // Each button's handler closes over its own copy of the entry name.
                string captured = name;
                // The modal is removed first, then every field of the picked entry is written over
                // the target entry.
                var item = new Button(() => { backdrop.RemoveFromHierarchy();
                    CopyEntryValues(coll, captured, target); }) { text = name };
                item.style.marginBottom = 2; item.style.paddingTop = 5; item.style.paddingBottom = 5;
                item.style.paddingLeft = 8; item.style.fontSize = 12;
                item.style.unityTextAlign = TextAnchor.MiddleLeft;
                item.style.color = P.TextPrimary; item.style.backgroundColor = P.BgRow;
                Radius(item, 4); NoBorder(item);
                list.Add(item);
            }
            // Row of buttons aligned to the right edge of the card.
            var row = new VisualElement();
            row.style.flexDirection = FlexDirection.Row;
            row.style.justifyContent = Justify.FlexEnd;
            row.style.marginTop = 10;
            row.Add(ModalBtn("Cancel", P.TextSecondary, P.BgRow, () => backdrop.RemoveFromHierarchy()));
            card.Add(row);
        }

        /// <summary>
        /// Describes one collection: its key, the module it belongs to by index and name, and
        /// template fields as (key, default value, type) triples.
        /// </summary>
        private class CollectionInfo
        {
            public string collectionKey;
            public int moduleIndex;
            public string moduleName;
            public List<(string key, string defaultValue, Type fieldType)> templateFields = new List<(string, string, Type)>();
        }
        /// <summary>
        /// One saved history record carrying levels, survival data and snapshot times, along with
        /// author, note, UTC timestamp and hash.
        /// </summary>
        private class HistoryEntry
        {
            public string kind;
            public string tag;
            public string trainingKey;
            public string author;
            public string note;
            public DateTime timestampUtc;
            public string hash;
            public List<Dictionary<string, object>> levels;
            public Dictionary<string, object> survival;
            public float[] snapshotTimes;
            /// <summary>
            /// Excluded from JSON, so filePath is never written into the saved content.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public string filePath;
        }

        private class TrainingSnapshot
        {
            public string tag;
            public readonly Dictionary<string, object>[] levels = new Dictionary<string, object>[10];
            public Dictionary<string, object> survival;
            public float[] snapshotTimes;

            /// <summary>
            /// True only when survival is null and all ten level slots are null; a freshly
            /// constructed snapshot is therefore empty.
            /// </summary>
            public bool IsEmpty => survival == null && levels.All(l => l == null);
        }

        /// <summary>
        /// Colour palette shared by the console's UI code.
        /// </summary>
        private static class P
        {
            /// <summary>
            /// Cycles through the six module colours by remainder, so for a non-negative index 7
            /// gives 7 % 6 = 1, the second colour.
            /// </summary>
            public static Color ModuleAccent(int sectionIndex)
                => ModuleAccents[sectionIndex % ModuleAccents.Length];
            public static readonly Color BgBase      = new Color(0.08f, 0.08f, 0.10f);
            public static readonly Color BgSurface   = new Color(0.11f, 0.12f, 0.15f);
            public static readonly Color BgRow       = new Color(0.13f, 0.14f, 0.17f);
            public static readonly Color BgRowAlt    = new Color(0.10f, 0.11f, 0.14f);
            public static readonly Color BgToolbar   = new Color(0.06f, 0.06f, 0.08f);
            public static readonly Color BgInput     = new Color(0.09f, 0.10f, 0.12f);
            public static readonly Color BgHover     = new Color(0.17f, 0.19f, 0.24f);

            public static readonly Color Accent        = new Color(0.30f, 0.58f, 1.00f);
            public static readonly Color AccentDim     = new Color(0.18f, 0.38f, 0.72f);
            public static readonly Color Success       = new Color(0.24f, 0.78f, 0.48f);
            public static readonly Color Warning       = new Color(0.95f, 0.72f, 0.22f);
            public static readonly Color Danger        = new Color(0.88f, 0.35f, 0.35f);
            public static readonly Color TextPrimary   = new Color(0.90f, 0.92f, 0.96f);
            public static readonly Color TextSecondary = new Color(0.55f, 0.60f, 0.70f);
            public static readonly Color TextDim       = new Color(0.35f, 0.38f, 0.45f);
            public static readonly Color TextMuted     = new Color(0.45f, 0.49f, 0.57f);
            public static readonly Color Border        = new Color(0.20f, 0.22f, 0.28f);
            public static readonly Color BorderStrong  = new Color(0.30f, 0.34f, 0.42f);
            public static readonly Color BorderSub     = new Color(0.16f, 0.17f, 0.21f);

            /// <summary>
            /// Six colours; the first equals Accent.
            /// </summary>
            private static readonly Color[] ModuleAccents = {
                new Color(0.30f, 0.58f, 1.00f),
                new Color(0.24f, 0.78f, 0.60f),
                new Color(0.90f, 0.60f, 0.22f),
                new Color(0.72f, 0.38f, 0.95f),
                new Color(0.88f, 0.42f, 0.42f),
                new Color(0.40f, 0.82f, 0.32f),
            };
        }

        // A remembered source→destination mapping per import tag.
        private class ImportMappingFile
        {
            /// <summary>
            /// Remembers which tag was used last; byTag keeps one mapping per tag.
            /// </summary>
            public string lastTag;
            public Dictionary<string, ImportMapping> byTag = new Dictionary<string, ImportMapping>();
        }

        private class ImportMapping
        {
            /// <summary>
            /// Destination key to source key for scalar fields; collections map each destination
            /// collection to a saved source and field mapping.
            /// </summary>
            public Dictionary<string, string> scalars = new Dictionary<string, string>();
            public Dictionary<string, SavedCollectionMapping> collections
                = new Dictionary<string, SavedCollectionMapping>();
        }

        /// <summary>
        /// The source collection path, plus a map pairing each field with its counterpart in the
        /// source.
        /// </summary>
        private class SavedCollectionMapping
        {
            public string source;
            public Dictionary<string, string> fields = new Dictionary<string, string>();
        }

        private class SourceValue
        {
            public string path;
            /// <summary>
            /// One string per level, ten in all.
            /// </summary>
            public readonly string[] levels = new string[10];
            public string leaf;
            public string survivalFlat;
            public float? initial, scaling, logConstant;

            /// <summary>
            /// Depends only on initial being set; scaling and logConstant are not checked.
            /// </summary>
            public bool HasLog => initial.HasValue;
        }

        private class SourceCollection
        {
            public string path;
            public readonly List<string> entries = new List<string>();
            public readonly List<string> fields = new List<string>();
        }

        /// <summary>
        /// A chosen source path together with how confident the match is.
        /// </summary>
        private class FieldChoice
        {
            public string sourcePath;
            public MatchConfidence confidence;
        }

        private class CollectionChoice
        {
            public string sourcePath;
            public MatchConfidence confidence;
            /// <summary>
            /// Per-field choices inside the matched collection, separate from the session's scalar
            /// choices.
            /// </summary>
            public readonly Dictionary<string, FieldChoice> fields = new Dictionary<string, FieldChoice>();
        }

        /// <summary>
        /// One reviewable import change with current and incoming text; selected marks whether it
        /// is chosen, and apply holds the action that performs it.
        /// </summary>
        private class ImportItem
        {
            public string group;
            public string label;
            public string current;
            public string incoming;
            public ImportItemKind kind;
            public bool selected;
            public Action apply;
        }

        /// <summary>
        /// Working data for one import: the source tag and snapshot, the parsed source values and
        /// collections, the matched choices and the resulting list of items.
        /// </summary>
        private class ImportSession
        {
            public string sourceTag;
            public bool isHistory;
            public TrainingSnapshot snapshot;
            public readonly Dictionary<string, SourceValue> sources = new Dictionary<string, SourceValue>();
            public readonly List<SourceCollection> collections = new List<SourceCollection>();
            public readonly Dictionary<string, FieldChoice> scalarChoices = new Dictionary<string, FieldChoice>();
            public readonly Dictionary<string, CollectionChoice> collectionChoices = new Dictionary<string, CollectionChoice>();
            public readonly List<ImportItem> items = new List<ImportItem>();
        }
    }
}
