namespace DradeRa
{
    /// <summary>
    /// Base class for all score calculation strategies.
    /// Must be a ScriptableObject to allow polymorphic serialization and designer configuration in the Inspector.
    /// </summary>
    public abstract class ScoreStrategySO : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// Reads scores from the ModularResult and computes a final score based on the strategy's algorithm.
        /// </summary>
        /// <param name="result">The module result containing all component scores and passthroughs.</param>
        /// <returns>The calculated score integer.</returns>
        public abstract int CalculateScore(ModularResult result);

        /// <summary>
        /// The schema component names this strategy requires. Used by the validator and result popup.
        /// Defaults to empty (generic strategies that work with whatever components the module provides).
        /// </summary>
        public virtual string[] RequiredResultComponents => new string[0];
    }
}
