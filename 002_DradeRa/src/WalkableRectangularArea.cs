using UnityEngine;

/// <summary>
/// Picks spawn points in a square area tilted 45 degrees around the centre of two corner points,
/// retrying to keep clear of the player.
/// </summary>
public class WalkableRectangularArea : ISpawnPositions
{
    public bool canSpawn { get; }
    
    private Vector3[] _walkableLimits = new Vector3[2];
    private const     int             MAX_RECURSIVE_CALLS = 50;
    private int                       _currentRecursiveCalls;
    private SimpleFiniteStateMachine  _finiteStateMachine;
    private ChampionController        _playerChampionController;
    private float                     _distanceToPlayerAvoidance;

    // METHODS -------------------------------------------------------------------------------------
    public void SetProperties(SimpleFiniteStateMachine finiteStateMachine, Vector3[] walkLimits, float distanceToAvoid)
    {
        _finiteStateMachine = finiteStateMachine;
        _playerChampionController = MobaTrainingParent.GetChampionPlayer();
        _walkableLimits = walkLimits;
        _distanceToPlayerAvoidance = distanceToAvoid;
    }
    // ---------------------------------------------------------------------------------------------
    public Vector3 GetRandomPosition()
    {
        _currentRecursiveCalls++;

        // Calculate the center of the walkable area
        Vector3 center = (_walkableLimits[0] + _walkableLimits[1]) / 2;

        // Generate random positions within the limits
        float range = Vector3.Distance(_walkableLimits[0], _walkableLimits[1]) / 2;
        // Each offset spans half the corner-to-corner distance, so the sampled square is centred
        // on the midpoint.
        float xOffset = Random.Range(-1.0f, 1.0f) * range;
        float zOffset = Random.Range(-1.0f, 1.0f) * range;

        // Rotate the offset values so that the rectangle is rotated 45 degrees
        float angle = 45 * Mathf.Deg2Rad;
        float cosAngle = Mathf.Cos(angle);
        float sinAngle = Mathf.Sin(angle);
        // Standard 2D rotation by 45 degrees; e.g. offset (1, 0) becomes about (0.707, 0.707).
        float rotatedXOffset = xOffset * cosAngle - zOffset * sinAngle;
        float rotatedZOffset = xOffset * sinAngle + zOffset * cosAngle;

        // Generate the rotated position within the rotated rectangle
        float x = rotatedXOffset + center.x;
        float z = rotatedZOffset + center.z;
        // Height comes from the state machine's transform, so spawns share its ground level.
        Vector3 spawnPosition = new Vector3(x, _finiteStateMachine.transform.position.y, z);

        // After 50 tries the last point is used even if near the player. The counter resets
        // here and whenever a point clear of the player is returned.
        if(_currentRecursiveCalls >= MAX_RECURSIVE_CALLS)
        {
            _currentRecursiveCalls = 0;
            return spawnPosition;
        }
        
        if (ShouldAvoidPlayer(spawnPosition))
        {
            return GetRandomPosition();
        }

        _currentRecursiveCalls = 0;
        return spawnPosition;
    }
    // -----------------------------------------------------------------------------------------------------------------
    private bool ShouldAvoidPlayer(Vector3 pos)
    {
        return GetDistanceToPlayer(pos) < _distanceToPlayerAvoidance;
    }
    // -----------------------------------------------------------------------------------------------------------------
    private float GetDistanceToPlayer(Vector3 pos)
    {
        return Vector3.Distance(pos, _playerChampionController.transform.position);
    }
}
