using DradeRa;
using DradeRa.Runtime;
using System.Collections.Generic;

/// <summary>
/// Flushes a Custom Save State's edited overrides back to its backend when a Custom Training ends — so
/// values changed live in training survive it. Holds only primitives and the caller's override list, no
/// MonoBehaviour, so the save can run after the training scene is already destroyed.
/// </summary>
public static class CustomSaveSession
{
    /// <summary>
    /// Only one pending save is held at a time; a second MarkDirty replaces the first, and an empty
    /// id is ignored.
    /// </summary>
    private static string _pendingId;
    private static List<ValueOverride> _pendingOverrides;
    private static RuntimeAssetCatalog _pendingCatalog;

    public static bool HasPending => !string.IsNullOrEmpty(_pendingId) && _pendingOverrides != null;

    public static void MarkDirty(string saveStateId, List<ValueOverride> overrides, RuntimeAssetCatalog catalog)
    {
        if (string.IsNullOrEmpty(saveStateId))
            return;
        _pendingId = saveStateId;
        // The caller's list is held by reference, so edits made to it after MarkDirty are included
        // in the flush.
        _pendingOverrides = overrides;
        _pendingCatalog = catalog;
    }

    public static void Clear()
    {
        _pendingId = null;
        _pendingOverrides = null;
        _pendingCatalog = null;
    }

    /// <summary>
    /// Persists the pending edits (fire-and-forget).
    /// </summary>
    public static async void Push()
    {
        if (!HasPending)
            return;

        string id = _pendingId;
        List<ValueOverride> overrides = _pendingOverrides;
        RuntimeAssetCatalog catalog = _pendingCatalog;
        Clear();

        CustomSaveState state = await CustomDB.GetSaveState(id);
        // If the state was deleted or could not be loaded, the edits are lost, not recreated.
        if (state == null)
        {
            UnityEngine.Debug.LogWarning(">>>CustomSaveSession: Save state '" + id + "' not found on flush — edits dropped.");
            return;
        }

        state.SetOverrides(overrides, catalog);
        await CustomDB.UpdateSaveState(state);
    }
}
