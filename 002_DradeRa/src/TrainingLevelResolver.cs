using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Synthesizes levels above 10 with GeneratedLevelCalculator from the level-10 and
/// infinite documents of a training.
/// </summary>
public static class TrainingLevelResolver
{
    /// <summary>
    /// Anchor documents per training key, kept until ClearCache or Invalidate.
    /// </summary>
    static readonly Dictionary<string, Anchors> _anchorsByTraining = new Dictionary<string, Anchors>();

    /// <summary>
    /// The two source documents every generated level of one training is built from.
    /// </summary>
    sealed class Anchors
    {
        public Dictionary<string, object> level10;
        public Dictionary<string, object> infinite;
    }

    /// <returns>Deserialize-ready values for [level], synthesized from the anchors.</returns>
    /// <exception cref="ArgumentOutOfRangeException">[level] is an authored level.</exception>
    /// <exception cref="GeneratedLevelLoadException">
    /// The anchors could not be fetched, are missing, or the calculator rejected an
    /// infinite document whose counts or budgets do not add up.
    /// </exception>
    public static async Task<Dictionary<string, object>> ResolveGeneratedLevel(string trainingKey, int level)
    {
        // Rejected before any fetch, so authored levels never read or fill the cache.
        if (!GeneratedLevelCalculator.IsGeneratedLevel(level))
            throw new ArgumentOutOfRangeException(nameof(level), $"Level {level} is authored; only levels above 10 are generated.");

        // Fetch and missing-document failures propagate from here as GeneratedLevelLoadException.
        var anchors = await GetAnchors(trainingKey, level);

        GeneratedLevelResult result;
        try
        {
            // Clones are passed so that changes by the calculator cannot alter the cached anchors
            // that later levels use.
            result = GeneratedLevelCalculator.Calculate(
                Clone(anchors.level10), Clone(anchors.infinite), level);
        }
        catch (GeneratedLevelConfigException e)
        {
            Debug.LogError($">>>TrainingLevelResolver: {trainingKey} level {level} has an invalid generation target:\n" +
                           string.Join("\n", e.errors));
            throw new GeneratedLevelLoadException(GeneratedLevelFailure.invalidGenerationTarget,
                trainingKey, level, PlayerDB.GetTrainingLevelDocumentPath(trainingKey, "infinite"), FirstQuotedKey(e.errors), e.errors, e);
        }

        LogBoundaries(trainingKey, result);
        return result.values;
    }

    public static void ClearCache()
    {
        _anchorsByTraining.Clear();
    }

    public static void Invalidate(string trainingKey)
    {
        _anchorsByTraining.Remove(trainingKey);
    }

    static async Task<Anchors> GetAnchors(string trainingKey, int level)
    {
        // A cached entry is returned without refetching, even if the stored documents have changed
        // since.
        if (_anchorsByTraining.TryGetValue(trainingKey, out var cached))
            return cached;

        var level10Id = 10.ToString();
        const string infiniteId = "infinite";

        // Both reads start before either is awaited, so they run at the same time.
        var level10Task = PlayerDB.LoadTrainingLevelDocument(trainingKey, level10Id);
        var infiniteTask = PlayerDB.LoadTrainingLevelDocument(trainingKey, infiniteId);
        try
        {
            // Both reads complete before the rethrow.
            await Task.WhenAll(level10Task, infiniteTask);
        }
        catch (Exception e)
        {
            // A failed level-10 read decides the failure; otherwise the infinite read did.
            var documentId = level10Task.IsFaulted ? level10Id : infiniteId;
            Debug.LogError($">>>TrainingLevelResolver: fetching anchors for {trainingKey} failed: {e.Message}");
            throw new GeneratedLevelLoadException(GeneratedLevelFailure.fetchFailed,
                trainingKey, level, PlayerDB.GetTrainingLevelDocumentPath(trainingKey, documentId), null, null, e);
        }

        // A document that is read but missing counts as its own failure and is not cached, so the
        // next call tries again.
        if (level10Task.Result == null)
            throw new GeneratedLevelLoadException(GeneratedLevelFailure.missingLevelDocument,
                trainingKey, level, PlayerDB.GetTrainingLevelDocumentPath(trainingKey, level10Id));
        if (infiniteTask.Result == null)
            throw new GeneratedLevelLoadException(GeneratedLevelFailure.missingGenerationTarget,
                trainingKey, level, PlayerDB.GetTrainingLevelDocumentPath(trainingKey, infiniteId));

        var anchors = new Anchors { level10 = level10Task.Result, infinite = infiniteTask.Result };
        // Cached only after both documents are present.
        _anchorsByTraining[trainingKey] = anchors;
        Debug.Log($">>>TrainingLevelResolver: cached anchors for {trainingKey}");
        return anchors;
    }

    /// <summary>
    /// Compiled out unless one of these symbols is defined, and the call is dropped with it.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEV_BUILD"), Conditional("BETA_BUILD")]
    static void LogBoundaries(string trainingKey, GeneratedLevelResult result)
    {
        var clamped = new List<string>();
        foreach (var report in result.reports)
        {
            if (report.zeroFlooredAtRequestedLevel || report.heldByLimitAtRequestedLevel)
                clamped.Add($"{report.path} ({(report.zeroFlooredAtRequestedLevel ? "zero floor" : "limit")})");
        }

        if (clamped.Count > 0)
            Debug.LogWarning($">>>TrainingLevelResolver: {trainingKey} level {result.level} clamped values: " +
                             string.Join(", ", clamped));
    }

    /// <summary>First single-quoted name in a calculator message — the key a failure is
    /// about rides in the message itself (scaling key, cluster key, reward stage), so
    /// it needs no structured channel of its own.</summary>
    static string FirstQuotedKey(IReadOnlyList<string> errors)
    {
        foreach (var error in errors)
        {
            var open = error.IndexOf('\'');
            var close = open >= 0 ? error.IndexOf('\'', open + 1) : -1;
            // Requires a non-empty pair of quotes; "''" is skipped and the search moves to the
            // next message.
            if (close > open + 1)
                return error.Substring(open + 1, close - open - 1);
        }
        // Also null for an empty list.
        return null;
    }

    /// <summary>Deep copy so the calculator never touches the cached anchors.</summary>
    static Dictionary<string, object> Clone(Dictionary<string, object> source)
    {
        return (Dictionary<string, object>)CloneValue(source);
    }

    static object CloneValue(object value)
    {
        switch (value)
        {
            case Dictionary<string, object> map:
                {
                    // Copies use ordinal keys, whatever comparer the source dictionary had.
                    var copy = new Dictionary<string, object>(map.Count, StringComparer.Ordinal);
                    foreach (var pair in map)
                        copy[pair.Key] = CloneValue(pair.Value);
                    return copy;
                }
            case List<object> list:
                {
                    var copy = new List<object>(list.Count);
                    foreach (var item in list)
                        copy.Add(CloneValue(item));
                    return copy;
                }
            default:
                // Any other value is returned as it is.
                return value;
        }
    }
}
