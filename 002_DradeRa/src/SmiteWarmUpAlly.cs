/*
 * Ally that fires projectiles at a warm-up target at random intervals drawn from a range. Its
 * damage is picked once, and projectile size is scaled to that damage. SetParameters must run
 * right after instantiation, before Start draws the first interval from the range it sets.
 */
using UnityEngine;
public class SmiteWarmUpAlly : MonoBehaviour
{
    [SerializeField] private SmiteWarmUpProjectile _projectilePrefab;
    private SmiteWarmUpTarget _target;
    private float _projectileSize;
    private float _projectileSpeed;
    private int _projectileDamage;
    private RangeValues _attackTimerRange;
    private float _attackTimer;
    private float _randomTimer;
    private Color _characterColor;
    [SerializeField] private Color _projectileColor;
    [SerializeField] private RangeValues _projectileSizeRange;

    private void Start()
    {
        _randomTimer = NewRandomTimer();
    }

    private void Update()
    {
        // The timer keeps growing while the target is dead. The first Update that finds the target
        // alive with an expired interval fires at once.
        _attackTimer += Time.deltaTime;
        if (_attackTimer >= _randomTimer && _target.IsAlive())
        {
            CastAbility();
            _randomTimer = NewRandomTimer();
            _attackTimer = 0;
        }
    }

    public void CastAbility()
    {
        // Aimed at the target's position at cast time. The projectile normalizes this direction.
        var direction = _target.transform.position - transform.position;
        Instantiate(_projectilePrefab, transform.position, Quaternion.identity).InitializeShoot(direction, _projectileSpeed, _projectileSize, _projectileDamage, _projectileColor);
    }

    public float NewRandomTimer()
    {
        return _attackTimerRange.GetValueInRange();
    }

    public void SetParameters(SmiteWarmUpTarget target, float size, float speed, RangeValues attackTimer, int allyDamageMin, int allyDamageMax)
    {
        _target = target;
        _projectileSpeed = speed;
        _attackTimerRange = attackTimer;
        // Unity's integer Random.Range excludes the maximum, so damage runs from min to max minus
        // one.
        _projectileDamage = Random.Range(allyDamageMin, allyDamageMax);
        // The float cast avoids integer division. Example: min 10, max 20 and damage 15 give 0.75,
        // so the size sits three quarters of the way from the range's Min to its Max.
        float damageInPercent = (float) _projectileDamage / allyDamageMax;
        _projectileSize = Mathf.Lerp(_projectileSizeRange.Min, _projectileSizeRange.Max, damageInPercent);
    }
}
