/*
 * Serializable inspector data holding one wave's width, height, offset and side.
 */
using static WaveUtilities;

[System.Serializable]
public class MinionWaveConfig
{
    public float Width;
    public float Height;
    public float Offset;
    public MinionSide Side;
}
