/*
 * Builds a UI Toolkit panel with one card per module of an assigned DradeRa asset, and stores that
 * asset's value overrides as JSON in the persistent data folder. On enable, the panel finds a
 * catalog, loads any saved file into the brain's valueOverrides, then rebuilds the visual tree.
 * Card change events mark the panel dirty and, with autoSave on, write the file at once. The
 * serializer flattens each override into a DTO and replaces Unity object references with catalog
 * entry ids, which it resolves back through the catalog on load. Reset clears the overrides,
 * deletes the file and rebuilds the cards.
 */
using UnityEngine;
using UnityEngine.UIElements;
using System.IO;
using System.Collections.Generic;
using DradeRa.Runtime;

namespace DradeRa.Runtime
{
    /// <summary>
    /// Entry point that assembles the full runtime Workspace UI.
    ///
    /// Setup:
    ///   1. Add a UIDocument component to the same GameObject.
    ///   2. Assign a PanelSettings asset (e.g. the default Game mode panel settings).
    ///   3. Add a style sheet defining the "rtb-*" classes to the document's Style Sheets.
    ///   4. Fill in the DradeRa slot -- it can be any DradeRa ScriptableObject
    ///      dragged from the Project window.
    ///   5. (Optional) Assign a RuntimeAssetCatalog to enable prefab / SO dropdowns.
    ///
    /// Persistence:
    ///   Saved state is loaded on enable; enable <see cref="autoSave"/> to write on every change.
    ///   The save path is Application.persistentDataPath/DradeRas/{BrainName}.json
    /// </summary>
    [RequireComponent(typeof(UIDocument))]
    public class RuntimeWorkspacePanel : MonoBehaviour
    {
        // ---- private fields --------------------------------------------------

        private UIDocument _doc;
        /// <summary>
        /// Created in BuildPanel and refilled by PopulateModuleCards, so PopulateModuleCards must
        /// not run before BuildPanel.
        /// </summary>
        private VisualElement _moduleListRoot;
        /// <summary>
        /// Also created in BuildPanel; HandleCardChanged, SaveToDisk and ResetToDefaults all write
        /// to it, so they depend on the panel having been built.
        /// </summary>
        private Label _statusLabel;
        /// <summary>
        /// Set on each card change and cleared by a save or reset.
        /// </summary>
        private bool _isDirty;

        // ---- Inspector -------------------------------------------------------

        [Header("Brain Configuration")]
        [Tooltip("The DradeRa ScriptableObject to display and edit.")]
        public DradeRa brain;

        /// <summary>
        /// Used in both directions: it turns object references into ids when saving and ids back
        /// into references when loading. Without it, references are saved as an empty id and
        /// restored as null.
        /// </summary>
        [Header("Asset Catalog (optional)")]
        [Tooltip("Assign a RuntimeAssetCatalog to enable prefab/SO dropdowns. " +
                 "If left empty, object fields show as text.")]
        public RuntimeAssetCatalog catalog;

        /// <summary>
        /// When on, every card change runs a full serialize and file write inside the change
        /// handler.
        /// </summary>
        [Header("Auto-save")]
        [Tooltip("Automatically save to JSON whenever a value changes.")]
        public bool autoSave = true;

        // ---- Lifecycle -------------------------------------------------------

        private void Awake()
        {
            // Cached in Awake, which runs before OnEnable, so BuildPanel can use it.
            _doc = GetComponent<UIDocument>();
        }

        private void OnEnable()
        {
            // With no brain, nothing is loaded or built, and the UI stays as it was. SaveFilePath
            // also needs brain.name.
            if (brain == null)
            {
                Debug.LogWarning("[RuntimeWorkspacePanel] No DradeRa assigned.");
                return;
            }

            // A catalog set in the Inspector takes priority; the loaded one is kept in the field
            // for later saves.
            if (catalog == null) catalog = RuntimeAssetCatalog.Load();
            // Loading runs after the catalog is known, so saved object ids resolve, and before the
            // cards are built, so each card is created from the restored overrides.
            TryLoadFromDisk();
            BuildPanel();
        }

        // ---- Panel construction ----------------------------------------------

        private void BuildPanel()
        {
            var root = _doc.rootVisualElement;
            // Clearing first stops a second enable from adding a second top bar and list.
            root.Clear();

            // ---- Top bar (title + save/reset buttons) ----
            var topBar = new VisualElement();
            topBar.AddToClassList("rtb-top-bar");

            var title = new Label($"🧠 {brain.name}");
            title.AddToClassList("rtb-title");

            // Saves whether or not anything has changed.
            var saveBtn = new Button(SaveToDisk) { text = "💾 Save" };
            saveBtn.AddToClassList("rtb-save-btn");

            var resetBtn = new Button(ResetToDefaults) { text = "↺ Reset" };
            resetBtn.AddToClassList("rtb-reset-btn");

            // Stays empty until the first change, save or reset.
            _statusLabel = new Label("");
            _statusLabel.AddToClassList("rtb-status-label");

            topBar.Add(title);
            topBar.Add(saveBtn);
            topBar.Add(resetBtn);
            topBar.Add(_statusLabel);
            root.Add(topBar);

            // ---- Module list (scrollable) ----
            var scrollView = new ScrollView(ScrollViewMode.Vertical);
            scrollView.AddToClassList("rtb-scroll");

            _moduleListRoot = new VisualElement();
            _moduleListRoot.AddToClassList("rtb-module-list");

            scrollView.Add(_moduleListRoot);
            root.Add(scrollView);

            // ---- Populate cards ----
            PopulateModuleCards();
        }

        private void PopulateModuleCards()
        {
            // Old cards are dropped, so a reset shows fresh cards built from the current
            // overrides.
            _moduleListRoot.Clear();

            if (brain?.Modules == null) return;

            // The real index i is passed, not a count of cards. Null slots are skipped, but the
            // other cards keep their position in Modules, e.g. Modules [A, null, B] gives cards
            // for indices 0 and 2.
            for (int i = 0; i < brain.Modules.Count; i++)
            {
                var module = brain.Modules[i];
                if (module == null) continue;

                var card = new RuntimeModuleCard(brain, module, i, catalog);
                card.OnChanged += HandleCardChanged;
                _moduleListRoot.Add(card);
            }
        }

        private void HandleCardChanged()
        {
            _isDirty = true;
            _statusLabel.text = "● Unsaved changes";
            _statusLabel.style.color = new StyleColor(new Color(1f, 0.85f, 0.3f));

            // With autoSave on, SaveToDisk overwrites the status in the same call, so "Unsaved
            // changes" stays on screen only when autoSave is off.
            if (autoSave) SaveToDisk();
        }

        // ---- Persistence -----------------------------------------------------

        /// <summary>Writes the current brain state to JSON.</summary>
        private void SaveToDisk()
        {
            // Also protects SaveFilePath, which reads brain.name.
            if (brain == null) return;

            string json = DradeRaJsonSerializer.Serialize(brain, catalog);
            string path = SaveFilePath;
            // Does nothing if the folder exists, and is needed before the first write.
            Directory.CreateDirectory(SaveDir);
            // Replaces the whole file. File errors are not caught here and go up to the button or
            // change handler that called this method.
            File.WriteAllText(path, json);

            _isDirty = false;
            _statusLabel.text = "✓ Saved";
            _statusLabel.style.color = new StyleColor(new Color(0.4f, 0.85f, 0.5f));
        }

        /// <summary>Loads saved state from JSON into the brain (if a save file exists).</summary>
        private void TryLoadFromDisk()
        {
            string path = SaveFilePath;
            // With no file, the brain keeps the overrides it already has.
            if (!File.Exists(path)) return;

            string json = File.ReadAllText(path);
            // A parse failure only logs a warning; the panel is still built from the brain's
            // current overrides.
            bool ok = DradeRaJsonSerializer.Deserialize(json, brain, catalog);
            if (!ok)
                Debug.LogWarning($"[RuntimeWorkspacePanel] Failed to parse saved JSON at: {path}");
        }

        private void ResetToDefaults()
        {
            // This changes the asset in memory, not just the panel.
            brain.valueOverrides.Clear();

            string path = SaveFilePath;
            // Deleting the file stops the next OnEnable from bringing back the cleared overrides.
            if (File.Exists(path)) File.Delete(path);

            _isDirty = false;
            _statusLabel.text = "↺ Reset to defaults";
            _statusLabel.style.color = new StyleColor(new Color(0.7f, 0.7f, 0.7f));

            // Rebuilds the cards so they show the cleared state.
            PopulateModuleCards();
        }

        /// <summary>
        /// Shared by every brain; only the file name below tells them apart.
        /// </summary>
        private static string SaveDir =>
            Path.Combine(Application.persistentDataPath, "DradeRas");

        /// <summary>
        /// The file is named after the asset, e.g. a brain named Patrol saves to
        /// DradeRas/Patrol.json, so two assets with the same name share one file.
        /// </summary>
        private string SaveFilePath =>
            Path.Combine(SaveDir, $"{brain.name}.json");
    }

    // ---------------------------------------------------------------------
    // JSON serializer -- converts DradeRa <-> flat JSON schema
    // ---------------------------------------------------------------------

    /// <summary>
    /// Handles round-trip serialization of a DradeRa's valueOverrides.
    /// UnityEngine.Object references are stored as catalog entry IDs so they
    /// survive player rebuilds (unlike instanceID which is session-only).
    /// </summary>
    public static class DradeRaJsonSerializer
    {
        // ---- Serialize -------------------------------------------------------

        public static string Serialize(DradeRa brain, RuntimeAssetCatalog catalog = null)
        {
            // A null brain gives an object with no overrides rather than null.
            if (brain == null) return "{}";

            var dto = new DtoList();
            foreach (var ov in brain.valueOverrides)
            {
                // The id stays empty when there is no object, no catalog, or the asset is not in
                // the catalog; on load an empty id becomes a null reference.
                string objId = "";
                if (ov.unityObjectValue != null && catalog != null)
                {
                    // A linear search; if the same asset appears in several entries, the first
                    // entry's id is used.
                    foreach (var entry in catalog.entries)
                        if (entry.asset == ov.unityObjectValue) { objId = entry.id; break; }
                }

                // The mode enum is stored as its integer value, so renumbering the enum changes
                // what saved files mean.
                dto.overrides.Add(new OverrideDto
                {
                    moduleIndex    = ov.moduleIndex,
                    fieldName      = ov.fieldName,
                    mode           = (int)ov.mode,
                    constantValue  = ov.constantValue,
                    objectId       = objId,
                    firestoreKey   = ov.firestoreKey,
                    blackboardKey  = ov.blackboardKey,
                    defaultValue   = ov.defaultValue,
                    isEnabled      = ov.isEnabled
                });
            }

            // prettyPrint gives indented JSON that is easy to read on disk.
            return JsonUtility.ToJson(dto, prettyPrint: true);
        }

        // ---- Serialize / Deserialize overrides only ------

        /// <summary>
        /// Serializes only the value-overrides list (the "user layout" layer),
        /// without touching the brain's module graph.
        /// </summary>
        public static string SerializeOverrides(List<ValueOverride> overrides,
                                                 RuntimeAssetCatalog catalog = null)
        {
            // Maps objects to ids the same way Serialize does, but for any list and with no brain
            // needed.
            var dto = new DtoList();
            foreach (var ov in overrides)
            {
                string objId = "";
                if (ov.unityObjectValue != null && catalog != null)
                    foreach (var entry in catalog.entries)
                        if (entry.asset == ov.unityObjectValue) { objId = entry.id; break; }

                dto.overrides.Add(new OverrideDto
                {
                    moduleIndex   = ov.moduleIndex,
                    fieldName     = ov.fieldName,
                    mode          = (int)ov.mode,
                    constantValue = ov.constantValue,
                    objectId      = objId,
                    firestoreKey  = ov.firestoreKey,
                    blackboardKey = ov.blackboardKey,
                    defaultValue  = ov.defaultValue,
                    isEnabled     = ov.isEnabled
                });
            }
            return JsonUtility.ToJson(dto, prettyPrint: true);
        }

        /// <summary>
        /// Deserializes a raw overrides JSON string into a List<ValueOverride>.
        /// Returns null on failure.
        /// </summary>
        public static List<ValueOverride> DeserializeOverrides(string json,
                                                                RuntimeAssetCatalog catalog = null)
        {
            // Blank input gives null, the same result as a failed parse, so callers cannot tell
            // the two apart.
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                var dto = JsonUtility.FromJson<DtoList>(json);
                // A null result from FromJson also counts as a failure.
                if (dto == null) return null;

                var result = new List<ValueOverride>();
                foreach (var d in dto.overrides)
                {
                    UnityEngine.Object obj = null;
                    // Whatever catalog.Resolve returns for the id becomes the reference; an empty
                    // id or no catalog gives null.
                    if (!string.IsNullOrEmpty(d.objectId) && catalog != null)
                        obj = catalog.Resolve(d.objectId);

                    // The int mode is cast back without a range check, so a value outside the
                    // enum's defined members is kept as is.
                    result.Add(new ValueOverride
                    {
                        moduleIndex   = d.moduleIndex,
                        fieldName     = d.fieldName,
                        mode          = (ValueOverride.Mode)d.mode,
                        constantValue = d.constantValue,
                        unityObjectValue = obj,
                        firestoreKey  = d.firestoreKey,
                        blackboardKey = d.blackboardKey,
                        defaultValue  = d.defaultValue,
                        isEnabled     = d.isEnabled
                    });
                }
                return result;
            }
            catch (System.Exception ex)
            {
                // On an exception, the method returns null and never a partly built list.
                Debug.LogWarning($"[DradeRaJsonSerializer] DeserializeOverrides failed: {ex.Message}");
                return null;
            }
        }

        // ---- Deserialize -----------------------------------------------------

        public static bool Deserialize(string json, DradeRa brain, RuntimeAssetCatalog catalog = null)
        {
            // Returns false before any work, so callers such as TryLoadFromDisk can log and carry
            // on.
            if (string.IsNullOrWhiteSpace(json) || brain == null) return false;

            try
            {
                var dto = JsonUtility.FromJson<DtoList>(json);
                if (dto == null) return false;

                // Clearing only after a successful parse means text that fails to parse leaves the
                // existing overrides in place.
                brain.valueOverrides.Clear();
                foreach (var d in dto.overrides)
                {
                    UnityEngine.Object obj = null;
                    if (!string.IsNullOrEmpty(d.objectId) && catalog != null)
                        obj = catalog.Resolve(d.objectId);

                    brain.valueOverrides.Add(new ValueOverride
                    {
                        moduleIndex      = d.moduleIndex,
                        fieldName        = d.fieldName,
                        mode             = (ValueOverride.Mode)d.mode,
                        constantValue    = d.constantValue,
                        unityObjectValue = obj,
                        firestoreKey     = d.firestoreKey,
                        blackboardKey    = d.blackboardKey,
                        defaultValue     = d.defaultValue,
                        isEnabled        = d.isEnabled
                    });
                }
                // True means the brain's overrides were replaced with the saved ones.
                return true;
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning($"[DradeRaJsonSerializer] Failed to deserialize: {ex.Message}");
                return false;
            }
        }

        // ---- DTOs ([Serializable] plain classes for JsonUtility) ---

        [System.Serializable]
        private class OverrideDto
        {
            /// <summary>
            /// Refers to a position in the brain's Modules list, the same index given to
            /// RuntimeModuleCard.
            /// </summary>
            public int    moduleIndex;
            public string fieldName;
            public int    mode;
            public string constantValue;
            public string objectId;       // catalog entry ID instead of instanceID
            public string firestoreKey;
            public string blackboardKey;
            public string defaultValue;
            public bool   isEnabled;
        }

        [System.Serializable]
        private class DtoList
        {
            /// <summary>
            /// The initializer lets Serialize add to the list straight away; JsonUtility fills the
            /// list when reading.
            /// </summary>
            public List<OverrideDto> overrides = new List<OverrideDto>();
        }
    }
}
