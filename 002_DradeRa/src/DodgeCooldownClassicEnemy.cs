/*
 * Enemy that moves in a straight line at constant speed along the heading chosen in Initialize;
 * both SetParameters overloads only apply the shared size and exit radius.
 */
using UnityEngine;
public class DodgeCooldownClassicEnemy : DodgeCooldownBasicEnemy
{
    /// <summary>
    /// Move the enemy in a straight line
    /// </summary>
    protected override void Move()
    {
        // Speed is per second, scaled by frame time.
        transform.localPosition += _direction * _speed * Time.deltaTime;
    }
    public override void SetParameters(WarmupEnemyDefinition enemyParameters, float maxDistance)
    {
        BasicParameters(enemyParameters, maxDistance);
    }

    public override void SetParameters(WarmupEnemyProgressionDefinition enemyParameters, float maxDistance)
    {
        BasicParameters(enemyParameters, maxDistance);
    }
}
