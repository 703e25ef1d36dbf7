/*
 * Holds one attack's result together with the actor that takes the damage and the actor that
 * attacked, stored as given by the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAttackFeedback
{
    public AttackResult attackResult;
    public Actor targetToDamage;
    public Actor attacker;

    public CanvasAttackFeedback(AttackResult attackResult, Actor targetToDamage, Actor attacker)
    {
        this.attackResult = attackResult;
        this.targetToDamage = targetToDamage;
        this.attacker = attacker;
    }
}
