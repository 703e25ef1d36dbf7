/*
 * Hides or shows actors inside this trigger depending on whether the champion player is also
 * inside. Non-player actors are tracked in a list while inside; the player's entry reveals them
 * all and its exit hides them all.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity raises trigger events only when one of the colliders involved has a Rigidbody, which this
/// requirement ensures on the bush side.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class Bush : MonoBehaviour
{
    private bool _playerOnBush = false;
    private List<Actor> _actorsOnBush = new();

    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out Actor actor))
        {
            if (IsPlayer(actor))
            {
                _playerOnBush = true;
                SetAllActorsOnBushVisible();
            }
            else
            {
                if (_playerOnBush)
                {
                    actor.VisibilityHandler?.SetOnBushVisible();
                }
                else
                {
                    actor.VisibilityHandler?.SetOnBushHidden();
                }
                // An actor whose colliders enter more than once is listed once per entry; Remove
                // on exit drops one listing at a time.
                _actorsOnBush.Add(actor);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent(out Actor actor))
        {
            actor.VisibilityHandler?.SetOutOfBush();
            if (IsPlayer(actor))
            {
                SetAllActorsOnBushHidden();
                _playerOnBush = false;
            }
            else
            {
                _actorsOnBush.Remove(actor);
            }
        }
    }

    /// <summary>
    /// False when there is no champion player.
    /// </summary>
    private bool IsPlayer(Actor actor)
    {
        Actor champPlayer = MobaTrainingParent.GetChampionPlayer();
        return champPlayer && champPlayer == actor;
    }

    private void SetAllActorsOnBushVisible()
    {
        foreach (Actor item in _actorsOnBush)
        {
            item.VisibilityHandler?.SetOnBushVisible();
        }
    }

    private void SetAllActorsOnBushHidden()
    {
        foreach (Actor item in _actorsOnBush)
        {
            item.VisibilityHandler?.SetOnBushHidden();
        }
    }
}
