/*
 * Spawns ClickTarget prefabs at random points inside a circle set on one team's side of the
 * screen. The pace comes from a FloatLogaritmic rate. SetProperties fixes the area and rates.
 * Initialize must run before SpawnTargets, because it creates the single enumerator that starting
 * and stopping share. Each spawned target gets the manager as its solver and is added to the
 * manager's targetsAlive list, which the target leaves again when it removes itself.
 */
using System.Collections;
using UnityEngine;

public class ClickTargetSpawner : MonoBehaviour
{
    [SerializeField]
    private ClickTarget _sphereTargetPrefab;
    private LastHitWarmUp2Manager _lastHitWarmUp2Manager;
    private FloatLogaritmic _lifetime;
    private FloatLogaritmic _clickSpawnsPerSecond;
    private IEnumerator _spawnClickTargetsRoutine;
    private int _team = 1;
    private Vector2 _spawnCirclePos;
    private Vector2 _teamOffset;
    private float _spawnCircleRadius;

    public void Initialize(LastHitWarmUp2Manager lastHitWarmUp2Manager)
    {
        _lastHitWarmUp2Manager = lastHitWarmUp2Manager;
        // Keeping one enumerator lets StopCoroutine stop exactly the routine that SpawnTargets
        // started.
        _spawnClickTargetsRoutine = SpawnClickTargetsRoutine();
    }

    public void SetProperties(float spawnAreaRadius, FloatLogaritmic lifetime, FloatLogaritmic clickTargetsPerSecond, Vector2 teamOffset, int team)
    {

        _lifetime = lifetime;
        _teamOffset = teamOffset;
        _team = team;
        _spawnCircleRadius = spawnAreaRadius;
        _clickSpawnsPerSecond = clickTargetsPerSecond;
        SetSpawnArea();
    }

    private void SetSpawnArea()
    {
        // Takes the screen centre in pixels and turns it into viewport 0..1 with InverseLerp, so
        // width/2 gives 0.5. It then shifts the point by teamOffset times team. With an offset of
        // 0.15 and team -1, the centre becomes viewport (0.35, 0.35).
        _spawnCirclePos.x = Screen.width / 2;
        _spawnCirclePos.y = Screen.height / 2;
        _spawnCirclePos.x = Mathf.InverseLerp(0, Screen.width, _spawnCirclePos.x) + (_teamOffset.x * _team);
        _spawnCirclePos.y = Mathf.InverseLerp(0, Screen.height, _spawnCirclePos.y) + (_teamOffset.y * _team);
        // A viewport z of 1 places the point one unit in front of the main camera before it is
        // narrowed to a Vector2.
        _spawnCirclePos = CameraController.MainCamera.ViewportToWorldPoint(new Vector3(_spawnCirclePos.x, _spawnCirclePos.y, 1));
    }

    public void SpawnTargets()
    {
        StartCoroutine(_spawnClickTargetsRoutine);
    }
    public void StopSpawnTargets()
    {
        StopCoroutine(_spawnClickTargetsRoutine);
    }

    private IEnumerator SpawnClickTargetsRoutine()
    {
        while (true)
        {
            Vector2 spawnPosition = GetRandomTargetPosition();
            // While any 2D collider overlaps a 0.5-unit circle at the spot, the routine waits a
            // frame and draws again. Targets therefore never overlap, and spawning stalls while
            // the area stays full.
            while (Physics2D.OverlapCircle(spawnPosition, .5f))
            {
                yield return null;
                spawnPosition = GetRandomTargetPosition();
            }

            var target = Instantiate(_sphereTargetPrefab, spawnPosition, Quaternion.identity);
            // The lifetime is sampled from the FloatLogaritmic once for each target.
            target.InitializeTarget(_lastHitWarmUp2Manager, _lifetime.GetValue(), KeyAction.evtPlayerMoveClick);
            _lastHitWarmUp2Manager.targetsAlive.Add(target);
            // The delay is the reciprocal of the current rate, sampled anew each time: 2 targets
            // per second waits 0.5 s.
            yield return new WaitForSeconds(1 / _clickSpawnsPerSecond.GetValue());
        }
    }
    private Vector2 GetRandomTargetPosition()
    {
        Vector2 position = Vector2.zero;
        position = _spawnCirclePos + Random.insideUnitCircle * _spawnCircleRadius;
        // Tries once more at a new spot if something lies within 0.5 units; the caller waits a
        // frame and asks again while the spot stays taken.
        if (Physics2D.OverlapCircle(position, .5f))
        {
            position = _spawnCirclePos + Random.insideUnitCircle * _spawnCircleRadius;
        }
        else
        {
            return position;
        }
        return position;
    }
}
