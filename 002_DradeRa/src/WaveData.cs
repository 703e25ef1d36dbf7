/// <summary>
/// Basic wave data structure
/// </summary>
public class WaveData
{
    /// <summary>
    /// Counts are kept by MinionSpawner as minions spawn and die; minionsInWave is the expected
    /// total.
    /// </summary>
    public int waveId;
    public int minionsInWave;
    public int livingMinions;
    public int deadMinions;
}
