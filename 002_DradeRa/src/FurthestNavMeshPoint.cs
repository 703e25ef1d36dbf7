/*
 * Picks a spawn point by casting NavMesh rays in 18 directions, 20 degrees apart from a random
 * start angle, and keeping the hit with the best score; it then turns the object to face that
 * point.
 */
using UnityEngine;
using UnityEngine.AI;

public class FurthestNavMeshPoint : MonoBehaviour, ISpawnPositions
{
    private const float CIRCLE_DIAMETER = 15;
    private const int DEGREES_PER_CHECK = 20;
    private const float RAYCAST_MAX_DISTANCE = 100;

    public Vector3 GetRandomPosition()
    {
        return GetFurthestPositionInCircle();
    }

    public Vector3 GetFurthestPositionInCircle()
    {
        float maxDistance = float.MinValue;
        Vector3 furthestPosition = transform.position;

        float randomStartAngle = Random.Range(0f, 360f);
        for (int i = 0; i < (int)(360 / DEGREES_PER_CHECK); i++) // Only check every 20 degrees
        {
            float angle = i * DEGREES_PER_CHECK + randomStartAngle;
            Vector3 posToCheck = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0, Mathf.Sin(angle * Mathf.Deg2Rad));

            // Each ray runs from 2 units to 100 units out along its direction.
            NavMesh.Raycast(transform.position + (posToCheck * 2), transform.position + (posToCheck * RAYCAST_MAX_DISTANCE), out NavMeshHit hit, NavMesh.AllAreas);

            if (!float.IsInfinity(hit.distance)) // no obstacle in the way
            {
                float dotProduct = Vector3.Dot(posToCheck, transform.forward); // we want to prioritize the positions we are facing
                // The score is the hit distance jittered by ±20% plus a facing bonus of up to ±5:
                // a 10-unit hit straight ahead scores about 15, and one straight behind about 5.
                float distance = hit.distance * Random.Range(0.8f, 1.2f) + (dotProduct * RAYCAST_MAX_DISTANCE / 20);
                // Hits nearer than 1 unit lose 20 points.
                if (hit.distance < 1) // we don't want to look directly at walls in case we just stay attached to it
                    distance -= RAYCAST_MAX_DISTANCE / 5;

                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    furthestPosition = hit.position;
                }
            }
        }

        // Turning the object here makes later calls favour the same heading.
        transform.forward = (furthestPosition - transform.position).normalized;

        return furthestPosition;
    }

    public bool canSpawn { get; }
}
