/*
 * Update adds frame time until the rolled interval passes, then rolls a new interval and decides
 * whether to call Stop on the actor's pathfinder. A streak counter resets when the actor has no
 * destination, when a roll misses or when the streak reaches the cap. A cap of 2 therefore allows
 * two stops in a row before one forced miss.
 */
using UnityEngine;

// Occasionally stops the actor mid-route at random intervals, at most a set number of times in a row.
[RequireComponent(typeof(Actor))]
public class RoamJitter : MonoBehaviour
{
	private RangeValues _interval = new(0.2f, 1.5f);
	private float _probability = 0.35f;
	private int _maxInARow = 2;

	private Actor _actor;
	private float _timer;
	private float _nextCheck;
	private int _consecutiveFakeOuts;

	public void SetParameters(RangeValues interval, float probability, int maxInARow)
	{
		_interval = interval;
		_probability = Mathf.Clamp01(probability);
		_maxInARow = Mathf.Max(0, maxInARow);
		ScheduleNextCheck();
	}

	private void Awake()
	{
		_actor = GetComponent<Actor>();
		ScheduleNextCheck();
	}

	private void Update()
	{
		if (_actor == null || _actor.Pathfinder == null || _probability <= 0f) return;

		_timer += Time.deltaTime;
		if (_timer < _nextCheck) return;

		ScheduleNextCheck();

		if (!_actor.Pathfinder.HasDestination())
		{
			_consecutiveFakeOuts = 0;
			return;
		}

		if (_consecutiveFakeOuts >= _maxInARow || UnityEngine.Random.value > _probability)
		{
			_consecutiveFakeOuts = 0;
			return;
		}

		_consecutiveFakeOuts++;
		_actor.Pathfinder.Stop();
	}

	private void ScheduleNextCheck()
	{
		_timer = 0f;
		// A zero-width range uses its minimum rather than rolling.
		_nextCheck = _interval.RangeMagnitude <= 0f ? _interval.Min : _interval.GetValueInRange();
	}
}
