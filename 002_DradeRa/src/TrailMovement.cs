/*
 * Moves the object at a fixed velocity set by RefreshMovementDirection. That velocity is backward
 * along its forward axis at 2 units per second, times a random factor from 1 to 1.5. Until
 * RefreshMovementDirection is called the direction is zero, so the object stays still.
 */
using UnityEngine;

/// <summary>
/// Moving an AoE trail
/// </summary>
public class TrailMovement : MonoBehaviour
{
    Vector3 trailMovement = new Vector3(0f, 0f, -2f);
    Vector3 direction;

    Vector2 randomSpeedMultiplier = new(1f, 1.5f);

    public void RefreshMovementDirection()
    {
        direction = transform.forward * trailMovement.z *
                    Random.Range(randomSpeedMultiplier.x, randomSpeedMultiplier.y);
        direction += transform.right * trailMovement.x;
        direction += transform.up * trailMovement.y;
    }

    void Update()
    {
        if (isActiveAndEnabled)
        {
            transform.position += direction * Time.deltaTime;
        }
    }
}
