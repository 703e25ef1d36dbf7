/*
 * Defines an editor-created asset holding an actor's type, icon, collision, animation and attack
 * settings. New assets start with eight animation entries, each pairing a state name with a
 * playback speed and a transition speed. The attack-change range is stored as a private serialized
 * value and is exposed only after conversion through EasingUtil.EspaceLolToUni.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ActorData", menuName = "ScriptableObjects/Actors/ActorData")]
public class ActorDataSO : ScriptableObject
{
    public ActorType ActorType;
    public Sprite Icon;
    public string Keyname;
    public ActorCollisionsData CollisionsData;
    /// <summary>
    /// These defaults apply to newly created assets; Attack plays faster at 1.667, and the four
    /// ability states blend in quicker at 0.1.
    /// </summary>
    public List<AnimationData> AnimationsData = new List<AnimationData>() {
        new AnimationData("Idle", 1f, .25f),
        new AnimationData("Walk", 1f, .25f),
        new AnimationData("Attack", 1.667f, .15f),
        new AnimationData("Death", 1f, .25f),
        new AnimationData("AbilityQ", 1f, .1f),
        new AnimationData("AbilityW", 1f, .1f),
        new AnimationData("AbilityE", 1f, .1f),
        new AnimationData("AbilityR", 1f, .1f)
    };
    public ActorAttackData AttackData;
    public bool diffAttackAnimOnRange;
    [SerializeField]
    private float _attackChangeRange;
    public float attackChangeRange { get => EasingUtil.EspaceLolToUni(_attackChangeRange); }
}

[Serializable]
public struct AnimationData
{
    public Motion motion;
    public string animationStateName;
    public float speed;
    public float transitionSpeed;

    /// <summary>
    /// Leaves motion null, so a clip has to be assigned separately on the asset.
    /// </summary>
    public AnimationData(string animationStateName, float speed, float transitionSpeed)
    {
        this.motion = null;
        this.animationStateName = animationStateName;
        this.speed = speed;
        this.transitionSpeed = transitionSpeed;
    }
}
