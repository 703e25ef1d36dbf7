/*
 * A target that reports whether it has collided and reacts when a collision occurs.
 */
using UnityEngine;

public interface ICollisionableTarget
{
    bool collisioned { get; }
    void onCollision();
}
