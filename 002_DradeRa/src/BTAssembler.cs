/*
 * Attaches a Behavior Designer tree to an actor from a definition. The asset name is the
 * definition's class name with "BTDefinition" replaced by "BT", so PokeBTDefinition loads PokeBT.
 * A new BehaviorTree component receives that external tree before the definition writes its
 * variables. The two overloads differ only in returning the component.
 */
using BehaviorDesigner.Runtime;

public static class BTAssembler
{
    private const string SUFFIX = "BT";

    public static void AddBehavior(BTDefinition definition, Actor actor, out BehaviorTree btBehaviorTree)
    {
        ExternalBehaviorTree behavior = ResourcesFactory.Get<ExternalBehaviorTree>(definition.GetType().Name.Replace("BTDefinition",SUFFIX));
        btBehaviorTree = actor.gameObject.AddComponent<BehaviorTree>();
        btBehaviorTree.ExternalBehavior = behavior;

        definition.ApplyVariables(btBehaviorTree);
    }

    public static void AddBehavior(BTDefinition definition, Actor actor)
    {
        ExternalBehaviorTree behavior = ResourcesFactory.Get<ExternalBehaviorTree>(definition.GetType().Name.Replace("BTDefinition",SUFFIX));
        var btBehaviorTree = actor.gameObject.AddComponent<BehaviorTree>();
        btBehaviorTree.ExternalBehavior = behavior;

        definition.ApplyVariables(btBehaviorTree);
    }
}
