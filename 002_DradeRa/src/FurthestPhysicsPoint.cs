using UnityEngine;

// Raycasts in a circle and picks the best scored hit, blending raw distance with alignment to the actor's facing. Faces the chosen position.
public class FurthestPhysicsPoint : MonoBehaviour, ISpawnPositions
{
	private const float CIRCLE_DIAMETER = 15f;
	private const int DEGREES_PER_CHECK = 20;
	private const float RAYCAST_MAX_DISTANCE = 100f;

	public Vector3 GetRandomPosition()
	{
		return GetFurthestPositionInCircle();
	}

	public Vector3 GetFurthestPositionInCircle()
	{
		// Starts below any possible score so the first hit always wins; with no hits the actor
		// turns towards its own position and stays put.
		float bestScore = float.MinValue;
		Vector3 farthestPoint = transform.position;

		// Random starting angle so consecutive rounds don't re-pick the same direction.
		float startDirection = UnityEngine.Random.Range(0f, 360f);

		// 20 degree steps give 18 rays per call, all starting from the random offset.
		for (int i = 0; i < 360; i += DEGREES_PER_CHECK)
		{
			float tempAngle = i + startDirection;
			Vector3 direction = new Vector3(Mathf.Cos(tempAngle * Mathf.Deg2Rad), 0, Mathf.Sin(tempAngle * Mathf.Deg2Rad));
			// Raised slightly so the ray clears the ground.
			Vector3 origin = transform.position + Vector3.up * 0.5f;

			if (Physics.Raycast(origin, direction, out RaycastHit hit, RAYCAST_MAX_DISTANCE, LayerMask.GetMask("MinionObstacle")))
			{
				float hitDistance = hit.distance;

				// Prefer directions aligned with the actor's facing over those pointing back.
				float directionalAlignment = Vector3.Dot(direction, transform.forward); // -1 opposite, 0 perpendicular, 1 aligned

				// Combine raw distance with alignment so forward movement is preferred over backward.
				// Penalise candidates right next to geometry.
				float score = hitDistance * UnityEngine.Random.Range(0.8f, 1.2f) + directionalAlignment * 5f;
				// Example: a hit at 2.5 units aligned with facing scores about 2.5 + 5 - 20 =
				// -12.5, so any open direction beyond 3 units beats it.
				if (hitDistance < 3f) score -= 20f;
				
				if (score > bestScore)
				{
					bestScore = score;

					// Stop short of the hit so the target stays clear of the obstacle.
					farthestPoint = origin + direction * Mathf.Max(0, hitDistance - 1.5f);

					// Keep the target level with the actor's own position.
					farthestPoint.y = transform.position.y;
				}
			}
		}

		// If no ray hit, this normalises a zero vector and the facing becomes zero.
		transform.forward = (farthestPoint - transform.position).normalized;
		return farthestPoint;
	}

	public bool canSpawn { get; }
}
