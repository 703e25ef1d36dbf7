/*
 * Looks up this GameObject's ChampionController and SpellCasterManager at start and publishes them
 * to shared variables for later tasks.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Getters")]
[TaskName("Get Self Data")]
public class GetSelfData : Action
{
    [Tooltip("My Controller")] public SharedChampionController SelfController;

    [Tooltip("My Spellcaster")] public SharedSpellCasterManager SelfSpellcasterManager;

    public override void OnStart()
    {
        // GetComponent searches only this task's own GameObject, not its children or parents.
        SelfController.Value = this.gameObject.GetComponent<ChampionController>();
        SelfSpellcasterManager.Value = this.gameObject.GetComponent<SpellCasterManager>();
    }

    public override TaskStatus OnUpdate()
    {
        if (SelfController == null || SelfSpellcasterManager == null)
            return TaskStatus.Failure;
        return TaskStatus.Success;
    }
}
