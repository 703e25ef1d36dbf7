/*
 * Shared delegate signatures for callbacks, named by return type and then parameter types; for
 * example, VoidIntIntDelegate takes two ints and returns nothing. The static class only groups
 * them, so callers write Delegates.VoidActorDelegate and so on. StringDelegate and
 * StringIntDelegate are the only ones that return a value, both a string.
 */
using UnityEngine;

public static class Delegates
{
    public delegate void VoidVector3Delegate(Vector3 value);
    public delegate string StringDelegate();
    public delegate string StringIntDelegate(int value);
    public delegate void VoidBoolDelegate(bool value);
    public delegate void VoidIntDelegate(int value);
    public delegate void VoidIntIntDelegate(int value, int value2);
    public delegate void VoidFloatDelegate(float value);
    public delegate void VoidFloatFloatDelegate(float value, float value2);
    public delegate void VoidVoidDelegate();
    public delegate void VoidActorDelegate(Actor actorA);
    public delegate void VoidActorActorDelegate(Actor actorA, Actor actorB);
    public delegate void VoidActorIntDelegate(Actor actor, int value);
    public delegate void VoidTDelegate<T>(T value);
    public delegate void VoidListDelegate<T>(System.Collections.Generic.List<T> list);
    /// <summary>
    /// Pairs an actor with a list whose element type T the caller chooses.
    /// </summary>
    public delegate void VoidActorListDelegate<T>(Actor actor, System.Collections.Generic.List<T> list);
    public delegate void VoidGameObjectDelegate(GameObject value);
    public delegate void VoidTrainingKeyDelegate(TrainingKey trainingKey);
    public delegate void VoidIntFloatDelegate(int value, float value2);    
    public delegate void VoidVector3ActorDelegate(Vector3 pos, Actor actor);
    public delegate void VoidAttackResultDelegate(AttackResult attackResult);
    public delegate void VoidAttackOptimizationDataDelegate(AttackOptimizationData attackOptimizationData);
    public delegate void VoidBuffDelegate(Buff buff);
}
