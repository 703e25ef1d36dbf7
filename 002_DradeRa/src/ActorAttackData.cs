using System;
using UnityEngine;

/// <summary>
/// Actor Attack Stats.
/// How many auto attack are there? 
/// How long do they last? 
/// What type of attack? 
/// How much do they cost? 
/// Audios?
/// Basic defines of the actor.
/// </summary>
[Serializable]
public struct ActorAttackData
{
    /// <summary>
    /// Unity object reference, so it stays null until assigned in the inspector.
    /// </summary>
    public GameObject AttackPrefab;
}
