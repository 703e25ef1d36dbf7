/*
 * Picks a random point in a square of size square centered on spawnOffset, kept half a diameter
 * inside each edge, and retries until no 2D collider lies within diameter of it.
 */
using UnityEngine;

public class SpawnSquareArea : MonoBehaviour, ISpawnPositions
{
    [Header("Prefab:")]
    public Vector2 size;
    public float diameter;
    [Header("Square:")]
    public Vector2 square;
    [Header("Offset:")]
    public Vector2 spawnOffset;

    public bool canSpawn { get; private set; }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, size);
        Gizmos.DrawWireSphere(transform.position, diameter);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(Vector2.zero + spawnOffset, square);
        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(Vector2.zero + spawnOffset, square - new Vector2(diameter, diameter) / 2f);
    }

    public Vector3 GetRandomPosition()
    {
        Vector2 randomPosition;
        var maxCount = 0; canSpawn = false;
        do
        {
            // With square.x 10 and diameter 2, x is drawn from -4 to 4 before the offset is added.
            randomPosition.x = Random.Range(-square.x / 2f + diameter / 2f, square.x / 2f - diameter / 2f);
            randomPosition.y = Random.Range(-square.y / 2f + diameter / 2f, square.y / 2f - diameter / 2f);
            randomPosition = randomPosition + spawnOffset;

            // OverlapCircle uses diameter as its radius, so the clearance it checks is wider than
            // the inset.
            if (Physics2D.OverlapCircle(randomPosition, diameter))
            {
                maxCount++;
            }
            else
            {
                canSpawn = true;
            }
        }
        while (maxCount < 999 && !canSpawn);

        // If all 999 picks are blocked, the last point is returned with canSpawn false.
        return randomPosition;
    }
}
