/// <summary>
/// Binds the four serialized option buttons, in order, to task-type values and localization keys
/// once the base Awake has run. The _MAX value stands for the "all" option. The warmup and
/// microgame keys are built through ToLocalizationKey with the "COMMON.TASK_" prefix, while the pro
/// microgame key is written out in full.
/// </summary>
public class TaskTypeFilterDropdown : ButtonDropdown<TrainingTaskV2>
{
    [UnityEngine.SerializeField] private DropdownOptionButton allItem;
    [UnityEngine.SerializeField] private DropdownOptionButton warmupItem;
    [UnityEngine.SerializeField] private DropdownOptionButton microgameItem;
    [UnityEngine.SerializeField] private DropdownOptionButton microgameProItem;

    protected override void Awake()
    {
        base.Awake();

        BindOptions(new (TrainingTaskV2, string)[]
            {
                (TrainingTaskV2._MAX, "COMMON.ALL"),
                (TrainingTaskV2.Warmup, TrainingTaskV2.Warmup.ToLocalizationKey("COMMON.TASK_")),
                (TrainingTaskV2.Microgame, TrainingTaskV2.Microgame.ToLocalizationKey("COMMON.TASK_")),
                (TrainingTaskV2.MicrogamePro, "COMMON.TASK_MICROGAME_PRO")
            },
            new DropdownOptionButton[] { allItem, warmupItem, microgameItem, microgameProItem });
    }
}
