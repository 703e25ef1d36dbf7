using System;

/// <summary>
/// Defines terrain layer categories for filtering UI elements
/// </summary>

[Flags]
public enum TerrainCategory
{
    /// <summary>
    /// The trailing comments are layer category names.
    /// </summary>
    MapTerrain = 1 << 0,        // Cat_MapTerrain
    TrainingBoundary = 1 << 1,  // Cat_TrainingBoundary
    /// <summary>
    /// All covers both bits; add any new category to it.
    /// </summary>
    All = MapTerrain | TrainingBoundary  // Bitwise OR to combine
}
