using System.Linq;
using UnityEngine;

/// <summary>
/// Makes a ranged attack burst into several bullets: when the attack launches it spawns the volley. Each bullet is a
/// VisualBullet flying toward the target, with its own lateral offset and delay so they don't move as one. The bullets
/// are visuals only, so the shot stays one attack with one hit on its target.
/// </summary>
[RequireComponent(typeof(RangedAttack))]
public class BulletVolleySpawner : MonoBehaviour
{
    [SerializeField]
    private VisualBullet _bulletPrefab;

    [Tooltip("Inclusive min (x) and max (y) bullets per volley.")]
    [SerializeField]
    private Vector2Int _bulletCountRange = new Vector2Int(2, 4);

    [SerializeField]
    private float _lateralSpacing = 0.4f;

    [Tooltip("Seconds between one bullet leaving the gun and the next. The first one always leaves with the damage.")]
    [SerializeField]
    private float _delayBetweenBullets = 0.04f;

    [SerializeField]
    private float _maxDelayJitter = 0.015f;

    private RangedAttack _attack;

    private void Awake()
    {
        _attack = GetComponent<RangedAttack>();
        _attack.OnLaunched += SpawnVolley;
    }

    private void OnDestroy()
    {
        _attack.OnLaunched -= SpawnVolley;
    }

    private void SpawnVolley(RangedAttack attack)
    {
        if (!_bulletPrefab)
        {
            Debug.LogError(">>>BulletVolleySpawner: " + name + " has no bullet prefab, the attack flies without visuals.");
            return;
        }

        // The integer Random.Range excludes its maximum, so the +1 makes y inclusive: (2, 4)
        // yields 2, 3 or 4.
        var count = Random.Range(_bulletCountRange.x, _bulletCountRange.y + 1);
        // This centres the row. Three bullets at 0.4 spacing sit at -0.4, 0 and 0.4.
        var firstOffset = -(count - 1) * 0.5f * _lateralSpacing;

        // Shuffling separates launch order from lateral position. Whichever bullet gets step 0
        // leaves with no delay.
        var launchOrder = Enumerable.Range(0, count).OrderBy(_ => Random.value).ToArray();

        for (var i = 0; i < count; i++)
        {
            var launchStep = launchOrder[i];
            // For example, step 2 at 0.04 gives 0.08 seconds plus up to 0.015 of jitter.
            var delay = launchStep == 0 ? 0f : launchStep * _delayBetweenBullets + Random.Range(0f, _maxDelayJitter);

            // Bullets are not parented, so they are independent of the attacker's transform.
            var bullet = Instantiate(_bulletPrefab, transform.position, Quaternion.identity);
            bullet.Launch(
                attack.SpawnPivot, transform.position, attack.Target, attack.ProjectileSpeed, firstOffset + i * _lateralSpacing, delay);
        }
    }
}
