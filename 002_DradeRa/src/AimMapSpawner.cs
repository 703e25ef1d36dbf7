/*
 * Spawns the aim-warm-up targets on two independent timers. Initialize reads the level's tunable
 * values and builds both coroutine enumerators, and it must run before SpawnTargets. SpawnTargets
 * then runs both loops. Click targets appear at random points inside a circle at the centre of the
 * viewport. Key (ability) targets appear outside that circle and outside the minigame panel, then
 * move off in a random direction. Each spawned target is added to the manager's targetsAlive list.
 */
using System.Collections;
using UnityEngine;

public class AimMapSpawner : MonoBehaviour
{
    public AimMapTarget _sphereTargetPrefab;
    public Color[] sphereColors;

    private AimMapWarmUpManager _aimMapWarmUpManager;
    private FloatLogaritmic _abilitySpeed;
    private FloatLogaritmic _spawnAreaRadius;
    private FloatLogaritmic _lifetime;
    private FloatLogaritmic _clickTargetsPerSecond;
    private FloatLogaritmic _abilityTargetsPerSecond;
    private Vector2 _randomSpwanPos;

    /// <summary>
    /// Extra viewport-space margin added to the spawn radius, both for placing click targets and
    /// for keeping ability targets away from them.
    /// </summary>
    private const float VIEWPORT_SPAWN_OFFSET = 0.05f;
    /// <summary>
    /// Viewport coordinate of the spawn circle's centre, used for both x and y, so the circle sits
    /// at the middle of the screen.
    /// </summary>
    private const float CLICK_TARGETS_VIEWPORT_SPAWN_POINT = 0.5f;

    private IEnumerator _spawnClickTargetsRoutine;
    private IEnumerator _spawnAbilityTargetsRoutine;
    private Collider2D _minigameCollider;

    public void Initialize(AimMapWarmUpManager reactionBoosterManager, AimMapWarmUpSO levelSO)
    {
        _aimMapWarmUpManager = reactionBoosterManager;
        // The basic level asset supplies raw values that are wrapped here, while the survival
        // overload below takes FloatLogaritmic objects straight from its asset.
        _spawnAreaRadius        = new FloatLogaritmic(levelSO.spawnAreaRadius);
        _lifetime               = new FloatLogaritmic(levelSO.lifetime);
        _clickTargetsPerSecond  = new FloatLogaritmic(levelSO.clickTargetsPerSecond);
        _abilityTargetsPerSecond = new FloatLogaritmic(levelSO.abilityTargetsPerSecond);
        _abilitySpeed           = new FloatLogaritmic(levelSO.abilitySpeed);
        _minigameCollider       = _aimMapWarmUpManager.minigameManager.minigameCollider;
        // Both enumerators are created once and kept, so StopSpawnTargets can pass StopCoroutine
        // the same instances that SpawnTargets started.
        _spawnClickTargetsRoutine = SpawnClickTargetsRoutine();
        _spawnAbilityTargetsRoutine = SpawnAbilityTargetsRoutine();
    }
    public void Initialize(AimMapWarmUpManager reactionBoosterManager, AimMapWarmUpSurvivalSO levelSO)
    {
        _aimMapWarmUpManager        = reactionBoosterManager;
        _spawnAreaRadius            = levelSO.spawnAreaRadius;
        _lifetime                   = levelSO.targetsLifetime;
        _clickTargetsPerSecond      = levelSO.clickTargetsPerSecond;
        _abilityTargetsPerSecond    = levelSO.abilityTargetsPerSecond;
        _abilitySpeed               = levelSO.abilitySpeed;
        _minigameCollider           = _aimMapWarmUpManager.minigameManager.minigameCollider;
        _spawnClickTargetsRoutine = SpawnClickTargetsRoutine();
        _spawnAbilityTargetsRoutine = SpawnAbilityTargetsRoutine();
    }


    public void SpawnTargets()
    {
        StartCoroutine(_spawnClickTargetsRoutine);
        StartCoroutine(_spawnAbilityTargetsRoutine);
    }
    
    public void StopSpawnTargets()
    {
        StopCoroutine(_spawnClickTargetsRoutine);
        StopCoroutine(_spawnAbilityTargetsRoutine);
    }

    private IEnumerator SpawnClickTargetsRoutine()
    {
        while (true)
        {
            // The interval is the inverse of the rate and is read again on each pass, for example
            // 2 targets per second gives 0.5 s. The first target appears only after one full
            // interval.
            yield return new WaitForSeconds(1.0f / _clickTargetsPerSecond.GetValue());

            Vector3 randomSpawnPos = GetRandomTargetPosition();
            var newTarget = Instantiate(_sphereTargetPrefab, randomSpawnPos, Quaternion.identity);

            // Click targets always use the last color in sphereColors and the click action, so the
            // array needs at least one entry.
            newTarget.InitializeTarget(
                _aimMapWarmUpManager,
                color: sphereColors[sphereColors.Length - 1],
                key: KeyAction.evtPlayerMoveClick,
                newLifetime: _lifetime.GetValue()
            );

            _aimMapWarmUpManager.targetsAlive.Add(newTarget);
        }
    }
    private IEnumerator SpawnAbilityTargetsRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f / _abilityTargetsPerSecond.GetValue());

            _randomSpwanPos = GetRandomAbilityPosition();

            // The components are not normalized, so the effective speed varies with direction: (1,
            // 1) moves about 1.41 times faster than (1, 0).
            Vector2 randomTargetDirection = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
            var newTarget = Instantiate(_sphereTargetPrefab, _randomSpwanPos, Quaternion.identity);
            // The integer Random.Range excludes its upper bound, so this picks keyMap entries 1 to
            // 4 and never entry 0.
            int keyToActivate = Random.Range(1, 5);

            // Ability targets use the second-to-last color, so sphereColors needs at least two
            // entries for this routine.
            newTarget.InitializeTarget(
                _aimMapWarmUpManager,
                color: sphereColors[sphereColors.Length - 2],
                key: _aimMapWarmUpManager.keyMap[keyToActivate],
                newLifetime: _lifetime.GetValue()
            );
            newTarget.SetVelocity(randomTargetDirection, _abilitySpeed.GetValue());

            _aimMapWarmUpManager.targetsAlive.Add(newTarget);
        }
    }


    /// <summary>
    /// Samples a point in a circle of radius spawnAreaRadius + 0.05 around the viewport centre and
    /// converts it to world space. A point is rejected while any 2D collider overlaps a 0.5-unit
    /// circle there. The loop tries 1000 times before it logs a warning and returns the world
    /// origin.
    /// </summary>
    private Vector2 GetRandomTargetPosition()
    {
        Vector2 randomSpawnPos = Vector2.zero;
        int attempts = 0;
        do
        {
            attempts++;

            // For example, a radius of 0.2 gives viewport points within 0.25 of (0.5, 0.5) once
            // the centre offset is added.
            randomSpawnPos = Random.insideUnitCircle * (_spawnAreaRadius.GetValue() + VIEWPORT_SPAWN_OFFSET);
            randomSpawnPos.x += CLICK_TARGETS_VIEWPORT_SPAWN_POINT;
            randomSpawnPos.y += CLICK_TARGETS_VIEWPORT_SPAWN_POINT;
            randomSpawnPos = CameraController.MainCamera.ViewportToWorldPoint(new Vector3(randomSpawnPos.x, randomSpawnPos.y));

            if (!Physics2D.OverlapCircle(randomSpawnPos, 0.5f)) return randomSpawnPos;

        } while (attempts <= 999);

        Debug.LogWarning("Could not find a valid Mouse spawn position");
        return Vector2.zero;

    }
    /// <summary>
    /// Samples uniformly over the whole viewport and keeps only points outside the click-target
    /// circle that are also outside the minigame region. Each pass counts as an attempt, and after
    /// 1000 attempts the method returns the world origin.
    /// </summary>
    private Vector2 GetRandomAbilityPosition()
    {
        Vector2 randomSpawnPos = Vector2.zero;
        int attempts = 0;

        while (true)
        {
            attempts++;

            randomSpawnPos = new Vector2(
                Random.Range(0.0f, 1.0f),
                Random.Range(0.0f, 1.0f)
            );

            // Rejections here also check the attempt counter, so the loop stops even while every
            // sample lands inside the circle.
            if (Vector2.Distance(new Vector2(0.5f, 0.5f), randomSpawnPos) < _spawnAreaRadius.GetValue() + VIEWPORT_SPAWN_OFFSET)
            {
                if (attempts > 999) break;
                continue;
            }

            randomSpawnPos = Camera.main.ViewportToWorldPoint(new Vector3(randomSpawnPos.x, randomSpawnPos.y));

            if (!InsideMinigameBounds(randomSpawnPos)) return randomSpawnPos;

            if (attempts > 999) break;
        }

        Debug.Log("Could not find a valid Ability spawn position");
        return Vector2.zero;
    }

    /// <summary>
    /// Builds the region from the collider's transform position and extents, not from its bounds
    /// centre. For example, an x of 5 and x-extent of 2 give a left edge of 3. For LEFT, that edge
    /// moves to 7, and anything left of 7 and below the top edge counts as inside. For RIGHT,
    /// anything right of 3 and below the top counts. Any other side value always returns false.
    /// </summary>
    private bool InsideMinigameBounds(Vector3 postiion)
    {
        float xMin = _minigameCollider.transform.position.x - _minigameCollider.bounds.extents.x;
        float yMax = _minigameCollider.transform.position.y + _minigameCollider.bounds.extents.y;

        if (_aimMapWarmUpManager.minigameManager.minimapSide == Minimap.LEFT)
        {
            xMin += _minigameCollider.bounds.size.x;

            if (postiion.x < xMin && postiion.y < yMax)
                return true;
        }
        else if (_aimMapWarmUpManager.minigameManager.minimapSide == Minimap.RIGHT)
        {
            if (postiion.x > xMin && postiion.y < yMax)
                return true;
        }

        return false;
    }

}
