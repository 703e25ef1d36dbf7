using System;

/// <summary>
/// Radiuses of the actor.
/// </summary>
[Serializable]
public struct ActorCollisionsData
{
    /// <summary>
    /// Radius used in physics and enabled collisions, including enemies.
    /// </summary>
    public float GameplayRadius;
    /// <summary>
    /// Clickable's radius to select them. Useful to select minions better.
    /// </summary>
    public float SelectionRadius;
    /// <summary>
    /// Radius of the pathing. Also known as [TargetDistanceThreshold].
    /// </summary>
    public float PathingRadius;
    /// <summary>
    /// Radius of the acquisition radius. It's used to know if they are inside the attack range of the other actor before attacking.
    /// If you get out of this radius while attacking but still inside the pathr radius, the attack will be cancelled.
    /// </summary>
    public float AcquisitionRadius;
}
