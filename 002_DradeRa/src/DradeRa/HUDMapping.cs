/*
 * Pairs a blackboard key with the score type used to show it.
 */
using System;
using DradeRa.Modules;

namespace DradeRa
{
    [Serializable]
    public class HUDMapping
    {
        [BlackboardKey]
        public string blackboardKey;
        public ScoreType scoreType;
    }
}
