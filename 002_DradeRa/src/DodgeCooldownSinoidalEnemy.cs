/*
 * Moves a training enemy along a continuous wave of alternating half-circles of _radius, each one
 * advancing it one diameter along _direction. Initialize picks a random side for the first bulge
 * and anchors the arc. Move advances the angle every frame, and CalculateNewCenter hands over from
 * one half-circle to the next.
 */
using UnityEngine;

/// <summary>
/// A sinoidal shaped movement enemy for combat training.
/// </summary>
public class DodgeCooldownSinoidalEnemy : DodgeCooldownBasicEnemy
{
    [SerializeField]
    private float _radius;
    private Vector3 _center;
    private Vector3 _offset;
    private float _radians;
    private float _signSinoidal;
    private float _angleDirection;

    protected override void Move()
    {
        if (_signSinoidal > 0)
        {
            _radians -= Time.deltaTime * _speed / _radius;
            if (_radians < 0)
            {
                CalculateNewCenter();
            }
        }
        else
        {
            _radians += Time.deltaTime * _speed / _radius;

            if (_radians > 2 * Mathf.PI)
            {
                CalculateNewCenter();
            }
        }
        _offset = new Vector3(Mathf.Cos(_radians), Mathf.Sin(_radians), 0) * _radius;
        _offset = Quaternion.Euler(0f, 0f, _angleDirection) * _offset;
        this.transform.localPosition = _center + _offset;
    }

    public override void Initialize(ITargetSolver targetSolver, Vector3 playerLocalPosition, float speed)
    {
        base.Initialize(targetSolver, playerLocalPosition, speed);
        _signSinoidal = Random.Range(0, 2) == 1 ? 1 : -1;
        _radians = Mathf.PI;
        // The center lies one radius ahead along _direction, which matches the offset of one
        // radius backwards that Move computes while _radians is π.
        _center = this.transform.position + this._direction * this._radius;
        _angleDirection = Vector3.SignedAngle(Vector3.right, this._direction, Vector3.forward);
    }

    private void CalculateNewCenter()
    {
        _center = _center + _direction * _radius * 2;

        if (_signSinoidal > 0)
        {
            // Overshoot past 0 (for example -0.05) maps to π+0.05, and overshoot past 2π maps to π
            // minus that overshoot. Because the sign also flips, the enemy moves smoothly into the
            // next half-circle.
            _radians = Mathf.PI - _radians;
        }
        else
        {
            _radians = Mathf.PI - (_radians - (2 * Mathf.PI));
        }
        _signSinoidal = -_signSinoidal;
    }

    public override void SetParameters(WarmupEnemyDefinition enemyParameters, float maxDistance)
    {
        base.BasicParameters(enemyParameters, maxDistance);
        // The explicit cast throws InvalidCastException if the definition is not the sinoidal
        // type.
        WarmupSinoidalEnemyDefinition sinoidalEnemyDefinition = (WarmupSinoidalEnemyDefinition)enemyParameters;
        this._radius = sinoidalEnemyDefinition.radius;
    }

    public override void SetParameters(WarmupEnemyProgressionDefinition enemyParameters, float maxDistance)
    {
        base.BasicParameters(enemyParameters, maxDistance);
        WarmupSinoidalEnemyProgressionDefinition sinoidalEnemyDefinition = (WarmupSinoidalEnemyProgressionDefinition)enemyParameters;
        _radius = sinoidalEnemyDefinition.radius;
    }
}
