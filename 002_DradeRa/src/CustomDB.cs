/*
 * Routes every personal save-state call to one swappable backend and every community call to an
 * optional second one, so callers never touch storage directly. Create and publish build a new
 * CustomSaveState with a fresh id and equal created and updated Unix-second stamps before saving
 * it, while updates only restamp updatedAt. When no community backend is set, community reads
 * return an empty list, community deletes finish at once and publishing yields null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DradeRa;
using DradeRa.Runtime;
using UnityEngine;

/// <summary>
/// User-facing facade for Custom Save States: owns the personal and community backends and
/// creates, updates, deletes and publishes save states through them.
/// </summary>
public static class CustomDB
{
    private static ICustomSaveStateBackend _backend = new LocalCustomSaveStateBackend();
    private static ICustomSaveStateBackend _community; // null = community browsing unavailable

    /// <summary>Pins the personal state backend (defaults to local storage).</summary>
    public static void UseBackend(ICustomSaveStateBackend backend)
    {
        // Null is ignored, so _backend is never null and the personal calls below need no null
        // check.
        if (backend != null)
            _backend = backend;
    }

    /// <summary>Pins the community backend; <c>null</c> disables community browsing.</summary>
    public static void UseCommunityBackend(ICustomSaveStateBackend backend)
    {
        _community = backend;
    }

    public static Task<List<CustomSaveState>> GetSaveStates(string trainingKey)
    {
        return _backend.GetAll(trainingKey);
    }

    public static async Task<int> GetSaveStateCount(string trainingKey)
    {
        // Counts by fetching the whole filtered list through GetAll.
        return (await _backend.GetAll(trainingKey)).Count;
    }

    public static Task<CustomSaveState> GetSaveState(string id)
    {
        return _backend.Get(id);
    }

    public static async Task<CustomSaveState> CreateSaveState(string trainingKey, string name, List<ValueOverride> overrides, TrainingConfigData config = null, TaskModes taskMode = TaskModes.TRAINING, RuntimeAssetCatalog catalog = null)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        CustomSaveState state = new CustomSaveState
        {
            id = Guid.NewGuid().ToString("N"),
            trainingKey = trainingKey,
            name = name,
            configJson = CustomSaveConfigSnapshot.Capture(config),
            taskMode = taskMode,
            createdAt = now,
            updatedAt = now
        };
        // Overrides are serialized into overridesJson before the save, so the stored record
        // already holds them; the config is captured as JSON too, and configJson stays null when
        // config is null.
        state.SetOverrides(overrides, catalog);
        await _backend.Save(state);
        return state;
    }

    public static Task UpdateSaveState(CustomSaveState state)
    {
        if (state == null)
            return Task.CompletedTask;
        state.updatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return _backend.Save(state);
    }

    public static Task DeleteSaveState(string id)
    {
        return _backend.Delete(id);
    }

    public static Task<List<CustomSaveState>> GetCommunity(string trainingKey)
    {
        if (_community == null)
            return Task.FromResult(new List<CustomSaveState>());
        return _community.GetAll(trainingKey);
    }

    public static Task DeleteFromCommunity(string id)
    {
        if (_community == null)
            return Task.CompletedTask;
        return _community.Delete(id);
    }

    public static async Task<CustomSaveState> PublishToCommunity(CustomSaveState source)
    {
        if (source == null || _community == null)
            return null;

        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The copy gets its own id and fresh timestamps, so the community entry is independent of
        // the personal one; overridesJson and configJson are copied as strings without
        // re-serializing, and authorName falls back to an empty string when no user data is
        // loaded.
        CustomSaveState copy = new CustomSaveState
        {
            id = Guid.NewGuid().ToString("N"),
            trainingKey = source.trainingKey,
            name = source.name,
            overridesJson = source.overridesJson,
            configJson = source.configJson,
            taskMode = source.taskMode,
            authorName = PlayerDB.userData != null ? PlayerDB.userData.username : "",
            createdAt = now,
            updatedAt = now
        };
        await _community.Save(copy);
        return copy;
    }
}
