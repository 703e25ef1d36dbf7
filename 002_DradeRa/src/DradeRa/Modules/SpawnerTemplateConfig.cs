using System;

namespace DradeRa.Modules
{
    /// <summary>
    /// One entity template a spawner can create, with its selection weight and
    /// an optional Firestore collection that expands it into several entries.
    /// </summary>
    [Serializable]
    public class SpawnerTemplateConfig
    {
        [BrainValue("Template")]
        public EntityTModule template;

        [BrainValue("Display Name")]
        public string displayName = "";

        /// <summary>
        /// Relative chance among sibling templates. Negative values count as zero, and if all are
        /// zero the pick is uniform.
        /// </summary>
        [BrainValue("Spawn Weight")]
        public float weight = 1f;

        /// <summary>
        /// When set, this template is expanded into one entry per item stored under this path in
        /// the Firestore cache.
        /// </summary>
        [BrainValue("Collection Key")]
        public string collectionKey = "";

        /// <summary>
        /// The per-item field read as that item's weight. An empty value falls back to
        /// "spawnWeight".
        /// </summary>
        [BrainValue("Entry Weight Key")]
        public string entryWeightKey = "spawnWeight";
    }
}
