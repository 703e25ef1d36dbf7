/*
 * One attack's outcome as a struct, so every copy refers to the same target Actor.
 */
using UnityEngine;

public struct AttackResult
{
    public string attackerName;
    public bool isDead;
    public bool isLastHit;
    public int damage;
    public int gold;
    public Actor target;
}
