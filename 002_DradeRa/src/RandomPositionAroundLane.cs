/*
 * Picks points scattered around the nodes of a lane path, favouring nodes by how far they rank
 * from the owner. The constructor takes the lane's full terrain path and keeps a slice around its
 * centre. Each call sorts that slice nearest-first and draws a biased rank that differs from the
 * previous one. It then offsets the chosen node by a random distance and angle. canSpawn reports
 * whether the slice has any nodes.
 */
using System.Linq;
using UnityEngine;

public class RandomPositionAroundLane : ISpawnPositions
{
	private Lane _lane;
	private Vector3[] _path;
	private Vector3[] _immediateLanePath;

	private Transform _ownerTransform;

	private int _previousZoneIndex;
	private int _nodeDistanceFromCenter;
	private RangeValues _distanceFromNodeValues;
	private FloatLogaritmic _biasExponent;

	public RandomPositionAroundLane(Lane lane, Transform ownerTransform, int nodeDistanceFromCenter, RangeValues distanceFromNodeValues, FloatLogaritmic biasExponent)
	{
		_lane = lane;
		_path = LanePathUtils.GetPathCompleteTerrain(_lane);
		_ownerTransform = ownerTransform;
		_nodeDistanceFromCenter = nodeDistanceFromCenter;
		_distanceFromNodeValues = distanceFromNodeValues;
		_previousZoneIndex = -1; // Inicializar com um valor inválido
		_biasExponent = biasExponent;

		ReloadImmediatePath(_nodeDistanceFromCenter);
	}

	public Vector3 GetRandomPosition()
	{
		if (_immediateLanePath == null || _immediateLanePath.Length == 0)
		{
			ReloadImmediatePath(_nodeDistanceFromCenter);
		}

		if (_immediateLanePath == null || _immediateLanePath.Length == 0)
		{
			return Vector3.zero;
		}

		Vector3[] sortedImmediateLane = GetOrderedListByDistance(_immediateLanePath);
		int randomIndex = GetRandomBiasedIndex(sortedImmediateLane.Length, _biasExponent.GetValue());
		Vector3 randomPosition = GetRandomPositionAroundNode(sortedImmediateLane[randomIndex]);

		_previousZoneIndex = randomIndex;

		return randomPosition;
	}

	private void ReloadImmediatePath(int distanceFromCenter)
	{
		_immediateLanePath = LanePathUtils.GetPathRangeArroundCenter(_path, distanceFromCenter);
	}

	private Vector3[] GetOrderedListByDistance(Vector3[] path)
	{
		if (_ownerTransform == null) return path;

		return path.OrderBy(point => Vector3.Distance(_ownerTransform.position, point)).ToArray();
	}

	/// <summary>
	/// Raising a uniform value to the exponent bends the draw. Exponents above 1 favour low ranks,
	/// which are the owner's nearest nodes, and exponents below 1 favour the far ones. For example,
	/// a value of 0.5 with exponent 2 and 8 nodes gives 0.25 × 8, which floors to rank 2.
	/// </summary>
	private int GetRandomBiasedIndex(int length, float biasExponent)
	{
		int randomIndex = Mathf.FloorToInt(Mathf.Pow(Random.value, biasExponent) * length);

		if(length > 1)
		{
			// The exclusion is by rank, not by node, so as the owner moves the same node can still
			// come up again. With a single node no reroll happens.
			while (randomIndex == _previousZoneIndex)
			{
				randomIndex = Mathf.FloorToInt(Mathf.Pow(Random.value, biasExponent) * length);
			}
		}

		return randomIndex;
	}

	private Vector3 GetRandomPositionAroundNode(Vector3 nodePosition)
	{
		float randomDistance = Random.Range(_distanceFromNodeValues.Min, _distanceFromNodeValues.Max);
		float randomAngle = Random.Range(0f, 360f);

		Vector3 offset = new Vector3(
			Mathf.Cos(randomAngle * Mathf.Deg2Rad) * randomDistance,
			0,
			Mathf.Sin(randomAngle * Mathf.Deg2Rad) * randomDistance
		);

		return nodePosition + offset;
	}

	public bool canSpawn {
		get
		{
			return _immediateLanePath != null && _immediateLanePath.Length != 0;
		}
	}
}
