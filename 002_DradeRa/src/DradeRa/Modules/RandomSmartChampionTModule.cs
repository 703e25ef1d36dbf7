/*
 * Chooses a random champion key from a list each time an entity instance is created, then lets the
 * SmartChampionTModule creation run with that key.
 */
using UnityEngine;
using System.Collections.Generic;
using DradeRa.Runtime;

namespace DradeRa.Modules
{
    [CreateAssetMenu(
        menuName = "Training/Modules/Random Smart Champion Module",
        fileName = "RandomSmartChampionTModule"
    )]
    [ModuleInfo("Entities", "Random Smart Champion", "Like Smart Champion but picks a random ChampionKey from the list on each spawn.")]
    public class RandomSmartChampionTModule : SmartChampionTModule
    {
        [SerializeField]
        [BrainValue("Champion Keys")]
        public List<ChampionKey> championKeys = new List<ChampionKey> { };

        protected override GameObject CreateEntityInstance(Vector3 position, Quaternion rotation)
        {
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to
            // Count-1 can be picked; a null or empty list leaves championKey unchanged.
            if (championKeys != null && championKeys.Count > 0)
                championKey = championKeys[Random.Range(0, championKeys.Count)];
            return base.CreateEntityInstance(position, rotation);
        }
    }
}
