/*
 * Scales a collision check from pawn data plus an offset, and returns the colliders that the check
 * finds.
 */
using UnityEngine;

public interface ICollisionDetection
{
    void AdjustScale(CasteablePawnData casteablePawnData,
                     Vector3 offset);
    Collider[] CalculateCollisions();
}
