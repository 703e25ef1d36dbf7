/*
 * Pairs a terrain hit position with the Actor under the mouse. In a default instance hoveredActor
 * is null and the position is zero.
 */
using UnityEngine;

public struct MouseRayCastData
{
    public Vector3 hitTerrainPosition;
    public Actor hoveredActor;
}
