/*
 * Picks a random world point on the visible screen, inset from the edges, where no 2D collider
 * lies within diameter. It retries up to 999 blocked picks and reports success in canSpawn.
 */
using UnityEngine;

public class SpawnScreenArea : MonoBehaviour, ISpawnPositions
{
    [Header("Prefab:")]
    public float diameter;
    [Header("Offset:")]
    public Vector2 spawnOffset;

    public bool canSpawn { get; private set; }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, diameter);
    }

    public Vector3 GetRandomPosition()
    {
        Vector2 randomPosition = Vector2.zero;
        var maxCount = 0; canSpawn = false;
        do
        {
            // The pixel range is inset on each side by diameter plus ten times spawnOffset.
            randomPosition.x = Random.Range(diameter + spawnOffset.x * 10, Screen.width - diameter - spawnOffset.x * 10);
            randomPosition.y = Random.Range(diameter + spawnOffset.y * 10, Screen.height - diameter - spawnOffset.y * 10);
            //map aspect ratio
            randomPosition.x = Mathf.InverseLerp(0, Screen.width, randomPosition.x);
            randomPosition.y = Mathf.InverseLerp(0, Screen.height, randomPosition.y);

            // A viewport z of 1 places the point one unit in front of the camera; the z is dropped
            // when assigned to the Vector2.
            randomPosition = CameraController.MainCamera.ViewportToWorldPoint(new Vector3(randomPosition.x, randomPosition.y, 1));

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


        // After 999 blocked tries the last blocked point is still returned with canSpawn false, so
        // callers must check canSpawn.
        return randomPosition;
    }
}
