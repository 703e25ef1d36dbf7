/*
 * Runs an empowered attack in two parts: a damaging main attack prefab is instantiated and
 * initialized at once, then a coroutine on this object spawns visual-only arrows one interval
 * apart, alternating between the upper and mirrored lower bow tip, each homing on the target. This
 * object destroys itself when the coroutine ends, so it must stay alive until then.
 */
using System.Collections;
using UnityEngine;

public class AsheQAttacks : BaseAttack
{
    private const int DEFAULT_EXTRA_ARROWS = 4;
    private const float DEFAULT_ARROW_INTERVAL = 0.06f;
    private static readonly Vector3 DefaultBowTipOffset = new(0.5f, 0f, 0f);

    [SerializeField] private GameObject _mainAttackPrefab;
    [Tooltip("Visual only, spawned after the attack that actually deals the damage.")]
    [SerializeField] private FlurryArrow _extraArrowPrefab;
    [SerializeField] private int _extraArrows = DEFAULT_EXTRA_ARROWS;
    [Tooltip("Moves the point the extra arrows spawn around, from the owner's attack spawn point, in the owner's local space (x right, y up, z forward). Use it to center the flurry on the bow.")]
    [SerializeField] private Vector3 _spawnOriginOffset = Vector3.zero;
    [Tooltip("Offset from the spawn origin to the upper tip of the bow, in the owner's local space (x right, y up, z forward). The lower tip uses the same offset mirrored.")]
    [SerializeField] private Vector3 _bowTipOffset = DefaultBowTipOffset;
    [Tooltip("Seconds between the main arrow and the first extra one, and between consecutive extra arrows.")]
    [SerializeField] private float _arrowInterval = DEFAULT_ARROW_INTERVAL;

    public override void InitializeAttack(Actor owner, Actor target)
    {
        SpawnMainAttack(owner, target);
        // The coroutine runs on this object, which is why destruction happens at its end rather
        // than here.
        StartCoroutine(SpawnExtraArrows(owner, target));
    }

    private void SpawnMainAttack(Actor owner, Actor target)
    {
        if (!_mainAttackPrefab)
        {
            Debug.LogError(">>>AsheQAttacks: No main attack prefab assigned, the empowered attack would deal no damage.");
            return;
        }

        // The main attack is a separate instance that handles damage itself; if the prefab has no
        // BaseAttack it is spawned but never initialized.
        if (Instantiate(_mainAttackPrefab).TryGetComponent(out BaseAttack attack))
            attack.InitializeAttack(owner, target);
    }

    private IEnumerator SpawnExtraArrows(Actor owner, Actor target)
    {
        if (_extraArrowPrefab)
        {
            WaitForSeconds wait = new(_arrowInterval);
            for (int i = 0; i < _extraArrows; i++)
            {
                // Each arrow waits first, so with 4 arrows at 0.06 seconds they appear at 0.06,
                // 0.12, 0.18 and 0.24 seconds.
                yield return wait;
                // Stops the flurry once owner or target has been destroyed.
                if (!owner || !target)
                    break;

                // Even indices use the upper tip and odd ones the mirrored offset, so arrows
                // alternate between tips.
                float side = i % 2 == 0 ? 1f : -1f;
                SpawnExtraArrow(owner, target, side);
            }
        }

        // Reached in every case, including when no extra arrow prefab is set.
        Destroy(gameObject);
    }

    private void SpawnExtraArrow(Actor owner, Actor target, float side)
    {
        // Starts from the attack spawn point, or one unit above the owner without one, and adds
        // the local offsets rotated into world space by the owner's rotation.
        Vector3 origin = (owner.attackSpawnPoint ? owner.attackSpawnPoint.position : owner.transform.position + Vector3.up)
            + owner.transform.TransformDirection(_spawnOriginOffset + _bowTipOffset * side);

        FlurryArrow arrow = Instantiate(_extraArrowPrefab, origin, Quaternion.identity);
        // The owner's projectile speed is passed as is; FlurryArrow converts it to world units.
        arrow.Launch(target.GetBodyTransform(), owner.GetProjectileSpeed());
    }
}
