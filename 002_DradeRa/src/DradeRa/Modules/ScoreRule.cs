/*
 * Serializable rule set in the Unity inspector: when a named blackboard event fires, the score of
 * one type changes by the given amount.
 */
using System;
using UnityEngine;

namespace DradeRa.Modules
{
    [Serializable]
    public struct ScoreRule
    {
        public string blackboardEventName;

        public ScoreType scoreType;

        [Tooltip("The amount to increment the score by")]
        public int value;

        [Tooltip("Optional: Also increment a Blackboard integer value")]
        public string blackboardValueName;
    }
}
