/*
 * Places allies evenly on a circle around the warm-up target and destroys them all between rounds.
 * SetParameters must run before SpawnEntities. Count, speed and damage bounds are read fresh from
 * the logarithmic values on each spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmiteWarmUpSpawner : MonoBehaviour
{
    [SerializeField] protected SmiteWarmUpAlly _allyPrefab;
    private IntLogaritmic _surroundingEntitiesCount;
    private float _surroundingRadius;
    private List<SmiteWarmUpAlly> _totalAllies = new List<SmiteWarmUpAlly>();
    private SmiteWarmUpTarget _target;
    private float _allyProjectileSize;
    private FloatLogaritmic _allyProjectileSpeed;
    private IntLogaritmic _allyDamageMin;
    private IntLogaritmic _allyDamageMax;
    private RangeValues _allyAttackSpeedRange;

    public void SpawnEntities()
    {
        // Example: 4 allies give 90° steps, placing them at 0, 90, 180 and 270 degrees. A count of
        // zero gives a float infinity, but the loop runs no times, so nothing spawns.
        var angleSeparator = 360f / _surroundingEntitiesCount.GetValue();
        for (int i = 0; i < _surroundingEntitiesCount.GetValue(); i++)
        {
            // Each ally starts at x 0, radius units above the target's height, and is then swung
            // around the target.
            SmiteWarmUpAlly ally = Instantiate(_allyPrefab, new Vector3(0, _target.transform.position.y + _surroundingRadius, 0), Quaternion.identity);
            ally.transform.RotateAround(_target.transform.position, Vector3.forward, angleSeparator * i);
            // RotateAround also turns the object, so its rotation is set back to identity.
            ally.transform.rotation = Quaternion.identity;
            ally.SetParameters(_target, _allyProjectileSize, _allyProjectileSpeed.GetValue(), _allyAttackSpeedRange, _allyDamageMin.GetValue(), _allyDamageMax.GetValue());
            _totalAllies.Add(ally);
        }
    }

    public void DestroyEntities()
    {
        for (int i = 0; i < _totalAllies.Count; i++)
        {
            Destroy(_totalAllies[i].gameObject);
        }
        // Clearing the list keeps a later DestroyEntities from touching allies that are already
        // destroyed.
        _totalAllies.Clear();
    }

    public void SetParameters(IntLogaritmic entities, float radius, SmiteWarmUpTarget target, float size, FloatLogaritmic projectileSpeed, RangeValues attackSpeed, IntLogaritmic damageMin, IntLogaritmic damageMax)
    {
        _surroundingEntitiesCount = entities;
        _surroundingRadius = radius;
        _target = target;
        _allyProjectileSize = size;
        _allyProjectileSpeed = projectileSpeed;
        _allyAttackSpeedRange = attackSpeed;
        _allyDamageMin = damageMin;
        _allyDamageMax = damageMax;
    }
}
