using UnityEngine;
using UnityEngine.AI;

// Hops a slightly deviated distance ahead along the current heading on the NavMesh, with occasional bursts of short sidesteps across it. Destinations that would cut through a wall are rejected, and a blocked hop swings the heading further on each retry.
public class RandomNavMeshPoint : MonoBehaviour, ISpawnPositions
{
	private const float SAMPLE_RADIUS = 3f;
	private const float SIDESTEP_SAMPLE_RADIUS = 1f;
	private const int MAX_ATTEMPTS = 12;
	private const float BLOCKED_RETRY_TURN = 40f;

	[Header("Travel")]
	[SerializeField] private float minHopDistance = 5f;
	[SerializeField] private float maxHopDistance = 10f;
	[Tooltip("Degrees the heading may drift either side on a travel leg. Small keeps the path readable.")]
	[SerializeField] private float travelDeviation = 8f;

	[Header("Sidesteps")]
	[Tooltip("How much this actor jitters: sets how few travel legs pass between bursts. 0 never jitters.")]
	[SerializeField] private float jitterAmount = 0.35f;
	[SerializeField] private float minSidestepDistance = 0.5f;
	[SerializeField] private float maxSidestepDistance = 1.1f;
	[Tooltip("How many sidesteps one burst contains. Rolled per burst, so bursts differ in size.")]
	[SerializeField] private int minSidestepCount = 1;
	[SerializeField] private int maxSidestepCount = 4;
	[Tooltip("How much each step within a burst may differ from the burst's base length.")]
	[SerializeField] private float sidestepVariance = 0.3f;
	[Tooltip("Chance a step repeats the side it just used instead of alternating back.")]
	[SerializeField] private float sameSideChance = 0.2f;

	private Vector3 _heading = Vector3.zero;
	private int _stepsLeftInBurst;
	private bool _stepRight;
	private float _burstStepDistance;
	private bool _mustTravelNext;
	private float _reachScale = 1f;
	private float _gapScale = 1f;
	private int _legsUntilBurst;

	public bool canSpawn { get; }

	public void SetParameters(float minHop, float maxHop, float deviation)
	{
		// Swapped arguments are reordered; min is at least 0.5 and max at least 0.5 above it.
		minHopDistance = Mathf.Max(0.5f, Mathf.Min(minHop, maxHop));
		maxHopDistance = Mathf.Max(minHopDistance + 0.5f, Mathf.Max(minHop, maxHop));
		travelDeviation = Mathf.Clamp(deviation, 0f, 90f);
	}

	// How much the actor sidesteps. How long it then walks between bursts scales with amount too: 1 sidesteps constantly, 0 never.
	public void SetSidestepParameters(float amount, float minDistance, float maxDistance, int minCount, int maxCount,
		float variance = 0.3f, float sameSide = 0.2f)
	{
		sidestepVariance = Mathf.Clamp01(variance);
		sameSideChance = Mathf.Clamp01(sameSide);
		jitterAmount = Mathf.Clamp01(amount);
		minSidestepDistance = Mathf.Max(0.2f, Mathf.Min(minDistance, maxDistance));
		maxSidestepDistance = Mathf.Max(minSidestepDistance, Mathf.Max(minDistance, maxDistance));
		// Burst size is at least one step.
		minSidestepCount = Mathf.Max(1, Mathf.Min(minCount, maxCount));
		maxSidestepCount = Mathf.Max(minSidestepCount, Mathf.Max(minCount, maxCount));
		// How this actor deviates from its siblings.
		_reachScale = UnityEngine.Random.Range(0.8f, 1.25f);
		_gapScale = UnityEngine.Random.Range(0.75f, 1.3f);
		// Integer Range excludes the upper bound, so the first burst comes after 1 or 2 travel
		// legs.
		_legsUntilBurst = UnityEngine.Random.Range(1, 3);
	}

	private void Awake()
	{
		_heading = transform.forward;
		_heading.y = 0f;
		// A vertical facing has no usable horizontal part, so world forward is used.
		if (_heading.sqrMagnitude < 0.001f) _heading = Vector3.forward;
		_heading.Normalize();
	}

	public Vector3 GetRandomPosition()
	{
		// Remaining steps of a burst always come first.
		if (_stepsLeftInBurst > 0)
		{
			return NextSidestep();
		}

		// A travel leg always follows a finished burst, so two bursts never run back to back.
		if (_mustTravelNext)
		{
			_mustTravelNext = false;
			return NextTravelLeg();
		}

		// Start a sidestep burst once enough travel legs have passed.
		if (jitterAmount > 0f && _legsUntilBurst <= 0)
		{
			// Upper bound plus one because integer Random.Range excludes the maximum.
			_stepsLeftInBurst = UnityEngine.Random.Range(minSidestepCount, maxSidestepCount + 1);
			_stepRight = UnityEngine.Random.value < 0.5f;
			_burstStepDistance = UnityEngine.Random.Range(minSidestepDistance, maxSidestepDistance) * _reachScale;
			ScheduleNextBurst();
			return NextSidestep();
		}

		return NextTravelLeg();
	}

	// Short step across the current heading.
	private Vector3 NextSidestep()
	{
		_stepsLeftInBurst--;
		// Decrements before the attempt, so a step that then fails still ends the burst correctly.
		if (_stepsLeftInBurst <= 0) _mustTravelNext = true;

		Vector3 origin = transform.position;
		Vector3 right = new Vector3(_heading.z, 0f, -_heading.x).normalized;
		// Each step differs a little from the burst's base length, so a burst is not a row of identical hops.
		float distance = _burstStepDistance * UnityEngine.Random.Range(1f - sidestepVariance, 1f + sidestepVariance);
		bool repeatSide = UnityEngine.Random.value < sameSideChance;
		for (int i = 0; i < 2; i++)
		{
			Vector3 side = _stepRight ? right : -right;
			// A repeated side does not alternate away afterwards, so similar steps also repeat.
			if (!repeatSide || i > 0) _stepRight = !_stepRight;
			if (NavMesh.SamplePosition(origin + side * distance, out NavMeshHit hit, SIDESTEP_SAMPLE_RADIUS, NavMesh.AllAreas)
				&& !NavMesh.Raycast(origin, hit.position, out _, NavMesh.AllAreas))
			{
				return hit.position;
			}
		}

		// If both sides fail the burst is abandoned and a travel leg is taken instead.
		_stepsLeftInBurst = 0;
		_mustTravelNext = false;
		return NextTravelLeg();
	}

	// Each travel leg counts down towards the next burst.
	private Vector3 NextTravelLeg()
	{
		_legsUntilBurst--;
		return TravelLeg();
	}

	// More travel legs between bursts as jitterAmount falls, from one up to about six.
	private void ScheduleNextBurst()
	{
		// Example: jitterAmount 0.35 and gap scale 1 gives Lerp 4.25, rounded to 4, so 1 to 4 legs
		// pass before the next burst.
		float travels = Mathf.Lerp(6f, 1f, jitterAmount) * _gapScale;
		int travelCount = Mathf.Max(1, Mathf.RoundToInt(travels));
		_legsUntilBurst = UnityEngine.Random.Range(1, travelCount + 1);
	}

	// Hop ahead along the heading, swinging wider on retries, and adopt the reached direction as the new heading.
	private Vector3 TravelLeg()
	{
		Vector3 origin = transform.position;
		Vector3 fallback = origin;
		float baseDeviation = UnityEngine.Random.Range(-travelDeviation, travelDeviation);

		for (int attempt = 0; attempt < MAX_ATTEMPTS; attempt++)
		{
			// Later attempts swing the heading further so a cluttered area doesn't trap the actor.
			float swing = attempt * BLOCKED_RETRY_TURN * (attempt % 2 == 0 ? 1f : -1f);
			Vector3 direction = Quaternion.Euler(0f, baseDeviation + swing, 0f) * _heading;
			float distance = UnityEngine.Random.Range(minHopDistance, maxHopDistance);

			if (!NavMesh.SamplePosition(origin + direction * distance, out NavMeshHit hit, SAMPLE_RADIUS, NavMesh.AllAreas))
				continue;

			// Remembers the last sampled point even if blocked, so a fully blocked search still
			// moves somewhere rather than staying put.
			fallback = hit.position;

			// No line of sight to the destination means the point is around a wall, so it's rejected.
			if (NavMesh.Raycast(origin, hit.position, out _, NavMesh.AllAreas))
				continue;

			Vector3 travelled = hit.position - origin;
			travelled.y = 0f;
			// The heading is left unchanged for near zero moves to avoid normalising a zero
			// vector.
			if (travelled.sqrMagnitude > 0.001f) _heading = travelled.normalized;

			return hit.position;
		}

		// Returns the origin if no attempt sampled the NavMesh at all.
		return fallback;
	}
}
