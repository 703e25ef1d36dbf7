/*
 * A moving state whose destination can be replaced while it runs.
 */
using UnityEngine;

public interface IMovingState
{
    void UpdateDestination(Vector3 destination);
}
