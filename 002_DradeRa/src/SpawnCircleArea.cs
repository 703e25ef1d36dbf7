/*
 * Searches for a free 2D spot. Points are drawn inside a circle centred on spawnOffset and shrunk
 * by diameter, and a point is rejected while Physics2D.OverlapCircle finds a collider within
 * diameter of it. canSpawn tells whether a free spot was found within 999 rejections; if not, the
 * last rejected point is returned.
 */
using UnityEngine;

public class SpawnCircleArea : MonoBehaviour, ISpawnPositions
{

    [Header("Prefab:")]
    public float diameter;
    [Header("Square:")]
    public float circleradius;
    [Header("Offset:")]
    public Vector2 spawnOffset;

    public bool canSpawn { get; private set; }

    private void OnDrawGizmos()
    {
        // Drawing the start circle
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(this.transform.position, diameter);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere((Vector2.zero + spawnOffset), circleradius);
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere((Vector2.zero + spawnOffset), (circleradius - diameter));
    }

    public Vector3 GetRandomPosition()
    {
        Vector2 spawnPosition;
        int aux = 0;

        canSpawn = false;
        do
        { 
            // With circleradius 10 and diameter 1, samples fall within 9 of the offset.
            spawnPosition = Random.insideUnitCircle * (circleradius - diameter);
            spawnPosition += spawnOffset;

            if (!Physics2D.OverlapCircle(spawnPosition, diameter))
            {
                canSpawn = true;
            }
            else
            {
                aux++;
            }
        } while (aux < 999 && !canSpawn);

        return spawnPosition;
    }
}
