/*
 * Moves a training enemy either straight along _direction or along a wave of alternating
 * half-circles, switching between the two at random. Initialize anchors the arc and starts a
 * coroutine that waits a random time between the min and max move time, then picks a mode and
 * re-anchors the arc at the current position. Move reads that shared state every frame. Motion
 * starts straight, because the mode flag stays false until the first wait ends.
 */
using System.Collections;
using UnityEngine;

public class DodgeCooldownRandomEnemy : DodgeCooldownBasicEnemy
{
    [SerializeField] float _radius;
    [SerializeField] float _maxMoveTime;
    [SerializeField] float _minMoveTime;
    private Vector3 _center;
    private Vector3 _offset;
    private float _time;
    private float _radians;
    private float _signSinoidal;
    private float _angleDirection;
    private bool _movementIsSinoidal;

    protected override void Move()
    {
        if (_movementIsSinoidal)
        {
            // The angle changes by speed/radius per second, so the arc length covered matches the
            // speed. A positive sign sweeps the angle from π toward 0 and a negative one from π
            // toward 2π, which puts the bulge on opposite sides of the path. With radius 2, each
            // half-circle carries the enemy 4 units along _direction.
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
            // Rotating by _angleDirection lines the local x axis up with _direction, so at π the
            // offset is one radius backwards and the arc begins at _startPosition.
            _offset = Quaternion.Euler(0f, 0f, _angleDirection) * _offset;
            this.transform.localPosition = _center + _offset;
        }
        else
        {
            transform.localPosition += _direction * _speed * Time.deltaTime;
        }
    }

    public override void Initialize(ITargetSolver targetSolver, Vector3 playerLocalPosition, float speed)
    {
        base.Initialize(targetSolver, playerLocalPosition, speed);
        _signSinoidal = Random.Range(0, 2) == 1 ? 1 : -1;
        _radians = Mathf.PI;
        _center = this._startPosition + this._direction * this._radius;
        _angleDirection = Vector3.SignedAngle(new Vector3(1, 0, 0), this._direction, new Vector3(0, 0, 1));
        StartCoroutine(SetMovementIsSenoidal());
    }

    private void CalculateNewCenter()
    {
        // Moves the center one diameter ahead. The overshoot is mirrored as the sign flips: -0.1
        // becomes π+0.1 and 2π+0.1 becomes π-0.1, so the next half-circle continues without a
        // jump.
        _center = _center + _direction * _radius * 2;

        if (_signSinoidal > 0)
        {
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
        BasicParameters(enemyParameters, maxDistance);
        WarmupRandomEnemyDefinition randomEnemyDefinition = (WarmupRandomEnemyDefinition)enemyParameters;
        _radius = randomEnemyDefinition.radius;
        this._minMoveTime = randomEnemyDefinition.minMoveTime;
        this._maxMoveTime = randomEnemyDefinition.maxMoveTime;
    }

    public override void SetParameters(WarmupEnemyProgressionDefinition enemyParameters, float maxDistance)
    {
        BasicParameters(enemyParameters, maxDistance);
        WarmupRandomEnemyProgressionDefinition randomEnemyDefinition = (WarmupRandomEnemyProgressionDefinition)enemyParameters;
        _radius = randomEnemyDefinition.radius;
        this._minMoveTime = randomEnemyDefinition.minMoveTime;
        this._maxMoveTime = randomEnemyDefinition.maxMoveTime;
    }

    IEnumerator SetMovementIsSenoidal()
    {
        while (true)
        {
            _time = Random.Range(_minMoveTime, _maxMoveTime);
            yield return new WaitForSeconds(_time);
            _movementIsSinoidal = Random.Range(0, 2) == 1;
            _startPosition = this.transform.localPosition;
            if (_movementIsSinoidal)
            {
                _radians = Mathf.PI;
                _center = this._startPosition + this._direction * this._radius;
            }
        }
    }
}
