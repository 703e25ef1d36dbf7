/*
 * Returns NavMesh points on a ring around this object, with the ring's radius rolled from a range
 * on each call. SetProperties moves the object to a start position and throws if the range has no
 * positive magnitude. The gizmos show the minimum ring in blue and the maximum in red.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class RandomPositionCircularArea : MonoBehaviour, ISpawnPositions
{
    [SerializeField] protected RangeValues _radiusRange;

    public bool canSpawn { get; private set; }

    private void OnDrawGizmos()
    {
        Vector3 center = this.transform.position;

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(center, _radiusRange.Min);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(center, _radiusRange.Max);
    }

    public void SetProperties(Vector3 initialPosition)
    {
        transform.position = initialPosition;

        if (_radiusRange.RangeMagnitude <= 0)
        {
            throw new Exception("Radius Range not set properly in the scene.");
        }
    }

    public void SetProperties(Vector3 initialPosition, RangeValues radiusRange)
    {
        transform.position = initialPosition;
        this._radiusRange = radiusRange;

        if (radiusRange.RangeMagnitude <= 0)
        {
            throw new Exception("Radius Range not set.");
        }
    }

    public RangeValues GetRadiusRange()
    {
        return _radiusRange;
    }

    public virtual Vector3 GetRandomPosition()
    {
        float radius = _radiusRange.GetValueInRange();

        // Keeps the point at least one unit inside the maximum: with Max 10, a roll of 9.6 becomes
        // 9.
        if (radius > _radiusRange.Max - 1)
        {
            radius = _radiusRange.Max - 1;
        }

        NavMeshHit navHit;
        bool finish = false;
        int attempt = 0;
        do
        {
            // Normalising the in-circle sample gives a unit direction, so the point lies on the
            // ring at the rolled radius. Up to ten directions are sampled within 20 units on area
            // mask 1.
            Vector2 randomCircle = UnityEngine.Random.insideUnitCircle.normalized;
            finish = NavMesh.SamplePosition(transform.position + (new Vector3(randomCircle.x, 0, randomCircle.y) * radius), out navHit, 20f, 1);
            attempt++;
        } while (!finish && attempt < 10);

        return navHit.position;

    }
}
