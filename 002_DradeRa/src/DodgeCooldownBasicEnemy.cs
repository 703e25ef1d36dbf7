/*
 * Base behaviour for a spawned enemy that starts at a random point on a circle around the origin,
 * flies toward the player's area and reports a dodge once it is outside that circle again.
 * Subclasses provide Move and the SetParameters overloads, which set size and exit radius through
 * BasicParameters. Initialize then picks the start point and heading and sets _isStarted, so
 * Update does nothing until it has run.
 */
using UnityEngine;

public abstract class DodgeCooldownBasicEnemy : MonoBehaviour
{
    #region Serialized
    [SerializeField] protected float _speed, _maxDistance;
    #endregion
        
    #region Private and protected
    protected float _lifetime = 0f;
    protected Vector3 _startPosition, _direction;
    protected bool _isStarted = false;
    #endregion

    #region Target Solver references
    protected ITargetSolver _targetSolver;
    #endregion

    private void Update()
    {
        if (_isStarted)
        {
            Move();
            // Runs after Move so the exit test uses this frame's position.
            DestroyEnemy();
            _lifetime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Destroy enemie gameObject when it leaves the play area and count it as dodged
    /// </summary>
    private void DestroyEnemy()
    {
        // Enemies start exactly on the _maxDistance circle, so the 1.5 s lifetime guard keeps one
        // from being removed and counted as dodged right after it appears.
        if (transform.localPosition.magnitude > _maxDistance && _lifetime>=1.5f)
        {
            Destroy(gameObject);
            _targetSolver.AddSuccess(ETargetTypes.Ability);
        }
    }

    /// <summary>
    /// Method to move the enemie
    /// </summary>
    protected abstract void Move();

    /// <summary>
    /// Method to assign the enemie's size
    /// </summary>
    protected void BasicParameters(WarmupEnemyDefinition enemyParameters, float maxDistance)
    {
        float tempSize = enemyParameters.size;
        // The exit radius grows by the enemy's size, e.g. a distance of 10 with size 0.5 gives
        // 10.5.
        _maxDistance = maxDistance + tempSize;
        transform.localScale = new Vector3(tempSize, tempSize, tempSize);
    }

    protected void BasicParameters(WarmupEnemyProgressionDefinition enemyParameters, float maxDistance)
    {
        float tempSize = enemyParameters.size;
        _maxDistance = maxDistance + tempSize;
        transform.localScale = new Vector3(tempSize, tempSize, tempSize);
    }

    #region Public methods
    public abstract void SetParameters(WarmupEnemyDefinition enemyParameters, float maxDistance);

    public abstract void SetParameters(WarmupEnemyProgressionDefinition enemyParameters, float maxDistance);

    public virtual void Initialize(ITargetSolver targetSolver, Vector3 playerLocalPosition, float speed)
    {
        _targetSolver = targetSolver;
        _speed = speed;

        //Direction towards where the enemy is going to move
        Vector3 targetPosition;

        // Test to set the start position
        RaycastHit hit;
        // The x and y come from two separate insideUnitCircle samples, and the point is scaled
        // onto the _maxDistance circle; it is redrawn while a sphere of the enemy's x scale, cast
        // 5 units forward from 5 units behind the point, hits a collider.
        do
        {
            _startPosition = new Vector3(Random.insideUnitCircle.x, Random.insideUnitCircle.y, 0);
            _startPosition = _startPosition.normalized * _maxDistance;
        } while (Physics.SphereCast(_startPosition + new Vector3(0,0,-5), transform.localScale.x, transform.forward, out hit, 5));
        transform.localPosition = _startPosition;

        // Set a target direction and direction
        targetPosition = playerLocalPosition + (Vector3)Random.insideUnitCircle * Random.Range(0f, 4f);
        _direction = (targetPosition - _startPosition).normalized;

        // Set last so Update starts moving the enemy only after its position and direction are
        // assigned.
        _isStarted = true;
    }
    #endregion
}
