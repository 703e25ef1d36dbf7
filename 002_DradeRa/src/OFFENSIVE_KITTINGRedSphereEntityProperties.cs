/*
 * Holds the settings for red sphere targets and pushes them into each spawned entity through its
 * OFFENSIVE_KITTINGRedSphere component, which the entity must have. Every target made from one
 * instance shares the same progression objects and player orb reference.
 */
using UnityEngine;

public class OFFENSIVE_KITTINGRedSphereEntityProperties : IEntityProperties
{
    private ITargetSolver _targetSolver;
    private FloatProgression _speed;
    private float _health;
    private FloatProgression _lifetime;
    private PlayerSphereWarmupMovement _playerOrb;
    private bool _isSurvival;
    
    public OFFENSIVE_KITTINGRedSphereEntityProperties(ITargetSolver targetSolver,FloatProgression speed, float health, FloatProgression lifetime, PlayerSphereWarmupMovement playerOrb, bool isSurvival)
    {
        _targetSolver = targetSolver;
        _speed = speed;
        _health = health;
        _isSurvival = isSurvival;
        _lifetime = lifetime;
        _playerOrb = playerOrb;
    }
    public void SetEntityProperties(GameObject entity)
    {
        entity.GetComponent<OFFENSIVE_KITTINGRedSphere>().initialize(_targetSolver,_speed,_health,_lifetime,_playerOrb,_isSurvival);
    }
}
