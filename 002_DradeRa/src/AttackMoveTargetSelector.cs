/*
 * Picks the enemy an attack-move order goes for. FindEnemyAttackMove first searches around the
 * ordered point when InputManager reports attack-move on cursor, then falls back to the owner's
 * own acquisition radius around its position; both searches go through FindEnemyClosestToPoint,
 * which AutomaticAttackHandler also calls.
 */
using UnityEngine;

public class AttackMoveTargetSelector
{
    private const float DEFAULT_AUTO_ATTACK_RANGE = 750f;
    public static Actor FindEnemyAttackMove(Actor owner, Vector3 targetPosition)
    {
        Actor actor = null;
        if (InputManager.GetAttackMoveOnCursor())
        {
            actor = FindEnemyClosestToPoint(targetPosition, GetClosestRange(owner));
        }
        if (!actor)
        {
            // Also reached when the cursor search found nothing, so an empty area at the cursor
            // still lets an enemy near the owner be picked.
            actor = FindEnemyClosestToPoint(owner.transform.position, EasingUtil.EspaceLolToUni(owner.ActorDataSo.CollisionsData.AcquisitionRadius));
        }
        return actor;
    }

    public static Actor FindEnemyClosestToPoint(Vector3 position, float aquisitionRange)
    {
        Collider[] array = Physics.OverlapSphere(position, aquisitionRange);
        Actor result = null;
        float num = float.MaxValue;
        Collider[] array2 = array;
        foreach (Collider collider in array2)
        {
            Actor component = collider.gameObject.GetComponent<Actor>();
            if (!collider.CompareTag("Enemies") && !collider.CompareTag("Monsters"))
            {
                continue;
            }
            if ((bool)component && ActorsTargetValidation.Player.CheckActorType(component) && component.ActorInGameStatus.TargetableStatus.IsTargetableState())
            {
                Vector3 vector = collider.ClosestPoint(position);
                float num2 = Vector3.Distance(position, vector);
                // With <=, a tie goes to the collider found later; the distance is to the
                // collider's nearest point, so an enemy whose collider contains the position
                // counts as 0.
                if (num2 <= num)
                {
                    num = num2;
                    result = component;
                }
            }
        }
        return result;
    }

    private static float GetClosestRange(Actor actor)
    {
        return EasingUtil.EspaceLolToUni(DEFAULT_AUTO_ATTACK_RANGE);
    }
}
