/*
 * Spawns one moving enemy per request at a point around the spawner's own position. The direction
 * comes from a spawn anchor that wanders around the `_spawnPositions` ring, and the distance is
 * random within the given band. `Initialize` must run first, because it supplies the manager and
 * the speed, size and lifetime curves read on each spawn. Each new enemy is registered in the
 * manager's `Enemies` list so it can be cleared on a hit or miss.
 */
using UnityEngine;
public class KitingWarmupSpawner : MonoBehaviour
{
    public KitingWarmupTarget _sphereTargetPrefab;
    public GameObject[] _spawnPositions;
    /// <summary>
    /// Index of the last anchor used. -1 means no spawn yet, so the first spawn picks an anchor at
    /// random.
    /// </summary>
    public int lastPosition = -1;
    private FloatLogaritmic _speed;
    private KitingWarmupManager _kitingWarmupManager;
    private FloatLogaritmic _lifetime;
    private FloatLogaritmic _size;
    private KeyAction _clickKeyAction;
    private KeyAction _attackKeyAction;

    public void Initialize(KitingWarmupManager manager, FloatLogaritmic speed, FloatLogaritmic size, FloatLogaritmic lifetime, KeyAction clickKeyAction, KeyAction attackKeyAction)
    {
        _kitingWarmupManager = manager;
        _lifetime = lifetime;
        _speed = speed;
        _size = size;
        _clickKeyAction = clickKeyAction;
        _attackKeyAction = attackKeyAction;
    }

    /// <summary>
    /// The enemy starts at the chosen point and drifts in a random direction whose x and y each lie
    /// in [-1, 1], scaled by the current speed value.
    /// </summary>
    public void SpawnClickTargets(float minDistance, float maxDistance)
    {

        Vector3 randomPosition = GetRandomPosition(minDistance, maxDistance);
        Vector3 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
        KitingWarmupTarget obj = Instantiate(_sphereTargetPrefab, randomPosition, Quaternion.identity);
        obj.InitializeTarget(_kitingWarmupManager, this, _clickKeyAction, _attackKeyAction, _lifetime.GetValue(), _size.GetValue());
        obj.SetVelocity(direction, _speed.GetValue());
        _kitingWarmupManager.Enemies.Add(obj);
    }

    /// <summary>
    /// The index wraps between 0 and 7, so `_spawnPositions` is expected to hold eight anchors
    /// arranged in a ring.
    /// </summary>
    private Vector3 GetRandomPosition(float minDistance, float maxDistance)
    {
        //pick spawnposition
        Vector3 spawnPosition = Vector3.zero;
        if (lastPosition == -1)
        {
            int randomPosition = Random.Range(0, 7);
            spawnPosition = _spawnPositions[randomPosition].transform.position;
            lastPosition = randomPosition;
        }
        else
        {
            // The roll is 1–10. Values 3–6 step forward one anchor (4 in 10), and every other
            // value steps back one (6 in 10), so consecutive spawns stay next to each other.
            int upOrDown = Random.Range(1, 11);
            if (upOrDown > 2 && upOrDown <= 6)
            {
                if (lastPosition != 7)
                {
                    lastPosition += 1;
                }
                else
                {
                    lastPosition = 0;
                }
            }
            else if (upOrDown <= 10)
            {
                if (lastPosition != 0)
                {
                    lastPosition += -1;
                }
                else
                {
                    lastPosition = 7;
                }
            }

            spawnPosition = _spawnPositions[lastPosition].transform.position;
        }

        //generate spawnposition in proximity
        
        Vector3 relativePos = spawnPosition - gameObject.transform.position;
        // Only the direction to the anchor is kept. The point is then placed along it at a random
        // distance between `minDistance` and `maxDistance` from the spawner.
        float magnitude = relativePos.magnitude;
        Vector3 direction = relativePos / magnitude;
        float spawnPositionProximity = Random.Range(minDistance, maxDistance);
        spawnPosition = gameObject.transform.position + (direction * spawnPositionProximity);
        return spawnPosition;

    }

    /// <summary>
    /// Draws a unit sphere at the spawner in the editor to mark the center that spawn distances are
    /// measured from.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        //DRAW SPAWN CENTER
        Gizmos.DrawSphere(transform.position, 1);

        Gizmos.color = Color.red;
    }

}
