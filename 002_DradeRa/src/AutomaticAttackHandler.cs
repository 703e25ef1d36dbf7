/*
 * Starts an attack on the nearest valid enemy around the owner while automatic attack is on and
 * the owner is in no state; Update has to be called regularly by its user.
 */
using UnityEngine;

public class AutomaticAttackHandler
{
    private const float SEARCH_FREQUENCY = 0.1f;
    private Actor _owner;
    private bool _automaticAttack;
    private bool _activateAutomaticAttackOnIdle;
    private float nextSearchTime;

    private float _acquisitionRadius;

    public bool ActivateAutomaticAttackOnIdle => _activateAutomaticAttackOnIdle;

    public AutomaticAttackHandler(Actor owner)
    {
        _owner = owner;
        // Converted once here, so a later change to the acquisition radius data is not seen.
        _acquisitionRadius = EasingUtil.EspaceLolToUni(_owner.ActorDataSo.CollisionsData.AcquisitionRadius);
    }

    public void Update()
    {
        float time = Time.time;
        // Searches at most every 0.1 s; nextSearchTime starts at 0, so the first eligible Update
        // searches at once.
        if (_owner.GetState() == ActorStates.None && _automaticAttack && !(nextSearchTime > time))
        {
            nextSearchTime = time + SEARCH_FREQUENCY;
            Actor actor = AttackMoveTargetSelector.FindEnemyClosestToPoint(_owner.transform.position, _acquisitionRadius);
            if ((bool)actor)
            {
                _owner.ToAttack(actor);
            }
        }
    }

    public void SetAutomaticAttack(bool value)
    {
        _automaticAttack = value;
    }

    public void SetAutomaticAttackOnIdle(bool value)
    {
        _activateAutomaticAttackOnIdle = value;
    }
}
