/*
 * Exception carrying the failure kind, training key, requested level, config path, an optional key
 * and a list of error messages, with a message built from the first four. The errors field is
 * never null, because a missing list becomes an empty array.
 */
using System;
using System.Collections.Generic;

public sealed class GeneratedLevelLoadException : Exception
{
    public readonly GeneratedLevelFailure failure;
    public readonly string trainingKey;
    public readonly int requestedLevel;
    public readonly string configPath;
    public readonly string key;
    public readonly IReadOnlyList<string> errors;

    public GeneratedLevelLoadException(GeneratedLevelFailure failure, string trainingKey, int requestedLevel, string configPath,
        string key = null, IReadOnlyList<string> errors = null, Exception inner = null)
        : base($"{failure} for {trainingKey} level {requestedLevel} ({configPath})", inner)
    {
        this.failure = failure;
        this.trainingKey = trainingKey;
        this.requestedLevel = requestedLevel;
        this.configPath = configPath;
        this.key = key;
        this.errors = errors ?? Array.Empty<string>();
    }
}
