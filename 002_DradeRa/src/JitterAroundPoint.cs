using System;
using UnityEngine;
using UnityEngine.AI;

// Moves back and forth along a line through an anchor near the spawn point, alternating sides with varied reach. Adds occasional pauses, short jiggles, sideways direction changes and optional drift of the line, all kept within a leash around the spawn point.
public class JitterAroundPoint : MonoBehaviour, ISpawnPositions, IRoamPause
{
	private const float SAMPLE_RADIUS = 1f;

	[Serializable]
	public class Settings
	{
		[Header("Legs")]
		public float minReach = 1.5f;
		public float maxReach = 3f;
		public float axisAngleVariance = 20f;
		public float legDeviation = 10f;
		public float sameSideChance = 0.1f;

		[Header("Direction")]
		public float axisAngle = 0f; // 0 walks towards wherever the actor was facing.
		public float axisDrift = 0f;

		[Header("Desync")]
		public float desync = 0.6f;

		[Header("Pauses")]
		public float pauseChance = 0.2f;
		public float pauseMinDuration = 0.15f;
		public float pauseMaxDuration = 0.6f;

		[Header("Direction changes")]
		public float directionChangeChance = 0.15f;
		public float directionChangeMinDistance = 0.8f;
		public float directionChangeMaxDistance = 1.6f;

		[Header("Jiggles")]
		public float jiggleChance = 0.2f;
		public float jiggleScale = 0.35f;

		[Header("Anchor")]
		public float anchorDrift = 0f;
		public float leashRadius = 3f;

		public void Sanitize()
		{
			// Keeps legs at least 0.2 long and the max never below the min, so Random.Range gets
			// an ordered pair.
			minReach = Mathf.Max(0.2f, minReach);
			maxReach = Mathf.Max(minReach, maxReach);
			axisAngleVariance = Mathf.Clamp(axisAngleVariance, 0f, 180f);
			legDeviation = Mathf.Clamp(legDeviation, 0f, 90f);
			axisDrift = Mathf.Clamp(axisDrift, 0f, 90f);
			sameSideChance = Mathf.Clamp01(sameSideChance);
			desync = Mathf.Clamp01(desync);
			pauseChance = Mathf.Clamp01(pauseChance);
			pauseMinDuration = Mathf.Max(0f, pauseMinDuration);
			pauseMaxDuration = Mathf.Max(pauseMinDuration, pauseMaxDuration);
			directionChangeChance = Mathf.Clamp01(directionChangeChance);
			directionChangeMinDistance = Mathf.Max(0.2f, directionChangeMinDistance);
			directionChangeMaxDistance = Mathf.Max(directionChangeMinDistance, directionChangeMaxDistance);
			jiggleChance = Mathf.Clamp01(jiggleChance);
			jiggleScale = Mathf.Clamp(jiggleScale, 0.05f, 1f);
			anchorDrift = Mathf.Max(0f, anchorDrift);
			leashRadius = Mathf.Max(0f, leashRadius);
		}
	}

	[SerializeField] private Settings settings = new();

	private Vector3 _spawnPoint;
	private Vector3 _anchor;
	private Vector3 _axis;
	private int _side = -1;
	private float _reachScale = 1f;
	private bool _hasStarted;
	private float _pauseUntil;
	private float _pendingPause;

	public bool canSpawn { get; }

	public void SetParameters(Settings newSettings)
	{
		settings = newSettings;
		settings.Sanitize();
	}

	public bool IsPaused()
	{
		// A pause rolled with a leg starts counting only when it is first polled, not when it was
		// rolled.
		if (_pendingPause > 0f)
		{
			_pauseUntil = Time.time + _pendingPause;
			_pendingPause = 0f;
		}
		return Time.time < _pauseUntil;
	}

	public Vector3 GetRandomPosition()
	{
		// The first call captures the spawn point and line; later calls only drift the existing
		// line.
		bool firstLeg = !_hasStarted;
		if (firstLeg) Begin(); else DriftLine();

		if (UnityEngine.Random.value < settings.pauseChance)
		{
			_pendingPause = UnityEngine.Random.Range(settings.pauseMinDuration, settings.pauseMaxDuration);
		}

		// A direction change replaces this leg with a sideways step that also shifts the anchor.
		if (!firstLeg && UnityEngine.Random.value < settings.directionChangeChance && TryDirectionChange(out Vector3 diverged))
		{
			return diverged;
		}

		// The first leg always flips, so with _side starting at -1 the first leg goes along
		// +_axis.
		if (firstLeg || UnityEngine.Random.value >= settings.sameSideChance)
		{
			_side = -_side;
		}
		float reach = UnityEngine.Random.Range(settings.minReach, settings.maxReach) * _reachScale;
		if (firstLeg)
		{
			// Desync shortens only the first leg, e.g. desync 0.6 gives 40 to 100 percent of the
			// reach, so siblings fall out of step.
			reach *= UnityEngine.Random.Range(1f - settings.desync, 1f);
		}
		else if (UnityEngine.Random.value < settings.jiggleChance)
		{
			// A jiggle shortens the leg to a small move.
			reach *= settings.jiggleScale;
		}

		Quaternion deviation = Quaternion.Euler(0f, UnityEngine.Random.Range(-settings.legDeviation, settings.legDeviation), 0f);
		// Tries the chosen side, then the opposite; each failure leaves _side flipped for the next
		// call.
		for (int attempt = 0; attempt < 2; attempt++)
		{
			Vector3 direction = deviation * _axis * _side;
			if (TryReach(_anchor + direction * reach, out Vector3 point)) return point;
			_side = -_side;
		}
		// With both sides blocked the actor heads back to the anchor.
		return _anchor;
	}

	private void Begin()
	{
		_hasStarted = true;
		_spawnPoint = transform.position;
		_anchor = _spawnPoint;

		// The line follows the actor's facing, rotated by the configured angle.
		Vector3 facing = transform.forward;
		facing.y = 0f;
		if (facing.sqrMagnitude < 0.001f) facing = Vector3.forward;

		// Example: desync 0.6 gives a per-actor reach scale between 0.76 and 1.24.
		float halfSpread = settings.desync * 0.4f;
		_reachScale = UnityEngine.Random.Range(1f - halfSpread, 1f + halfSpread);

		float angle = settings.axisAngle + UnityEngine.Random.Range(-settings.axisAngleVariance, settings.axisAngleVariance);
		_axis = Quaternion.Euler(0f, angle, 0f) * facing.normalized;
	}

	private bool TryDirectionChange(out Vector3 point)
	{
		// Axis rotated 90 degrees in the horizontal plane.
		Vector3 sideways = new Vector3(_axis.z, 0f, -_axis.x);
		float distance = UnityEngine.Random.Range(settings.directionChangeMinDistance, settings.directionChangeMaxDistance);
		float sign = UnityEngine.Random.value < 0.5f ? 1f : -1f;

		for (int attempt = 0; attempt < 2; attempt++)
		{
			Vector3 offset = sideways * (sign * distance);
			// Measured from the current position, not the anchor, while the anchor moves by the
			// same offset.
			if (TryReach(transform.position + offset, out point))
			{
				// Shift the anchor with the step so later legs centre on the new spot.
				_anchor = ClampToLeash(_anchor + offset);
				return true;
			}
			sign = -sign;
		}

		point = transform.position;
		return false;
	}

	private void DriftLine()
	{
		if (settings.axisDrift > 0f)
		{
			float rotation = UnityEngine.Random.Range(-settings.axisDrift, settings.axisDrift);
			_axis = Quaternion.Euler(0f, rotation, 0f) * _axis;
		}
		if (settings.anchorDrift <= 0f) return;

		// The anchor gets a random nudge within the leash, then is snapped onto the navmesh.
		Vector2 offset = UnityEngine.Random.insideUnitCircle * settings.anchorDrift;
		if (NavMesh.SamplePosition(ClampToLeash(_anchor + new Vector3(offset.x, 0f, offset.y)), out NavMeshHit hit, SAMPLE_RADIUS, NavMesh.AllAreas))
		{
			_anchor = hit.position;
		}
	}

	private Vector3 ClampToLeash(Vector3 position)
	{
		// A leash of 0 disables the clamp entirely.
		if (settings.leashRadius <= 0f) return position;

		Vector3 delta = position - _spawnPoint;
		delta.y = 0f;
		Vector3 bounded = _spawnPoint + Vector3.ClampMagnitude(delta, settings.leashRadius);
		// Only horizontal distance is bounded; the height of the input is kept.
		bounded.y = position.y;
		return bounded;
	}

	private bool TryReach(Vector3 candidate, out Vector3 point)
	{
		point = candidate;
		if (!NavMesh.SamplePosition(candidate, out NavMeshHit hit, SAMPLE_RADIUS, NavMesh.AllAreas)) return false;
		// A blocked straight path means the point is behind a wall, so it is rejected.
		if (NavMesh.Raycast(transform.position, hit.position, out _, NavMesh.AllAreas)) return false;
		point = hit.position;
		return true;
	}
}
