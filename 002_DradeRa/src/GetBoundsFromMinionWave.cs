/*
 * Behavior Designer getter that asks the wave utilities for the safe-zone box of one minion side,
 * sized by Width, Height and Offset, and stores it in the box output.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Getters")]
public class GetBoundsFromMinionWave : Action
{
    [Header("Input")]
    public SharedWaveUtilities Utilities;


    public float Width;
    public float Height;
    public float Offset;
    public WaveUtilities.MinionSide Side;

    [Header("Output")]
    public SharedOrientedBox2D BoxOutput;




    public override TaskStatus OnUpdate()
    {
        // This checks both the shared variable and its Value.
        if (Utilities == null || Utilities.Value == null) return TaskStatus.Failure;

        // The four settings are passed as they are; GetSafeZoneBox decides how they shape the box.
        BoxOutput.Value = Utilities.Value.GetSafeZoneBox(Side, Width, Height, Offset);

        return TaskStatus.Success;
    }
}
