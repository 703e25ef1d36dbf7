namespace DradeRa
{
    using global::DradeRa.Modules;

    /// <summary>
    /// A base module class for modules that handle the logic of the training program.
    /// Hidden from the editor/build phase — use concrete subclasses like SimpleTrainingCompleteLogicTModule.
    /// </summary>
    [ModuleInfo("", Hidden = true)]
    public class LogicTModule : TrainingModule
    {
        /// <summary>
        /// Adds nothing to the base setup, so subclasses get the same clone-then-inject order.
        /// </summary>
        public override void Initialize(DradeRa brain, DradeRaRunner runner, int moduleIndex, string contextPath = null, string fieldNamePrefix = null)
        {
            base.Initialize(brain, runner, moduleIndex, contextPath, fieldNamePrefix);
        }
    }
}
