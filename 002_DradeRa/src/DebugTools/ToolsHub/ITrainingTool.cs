namespace DebugTools.ToolsHub
{
    /// <summary>
    /// A tool that can appear in the Tools Hub dropdown and open its own window.
    /// </summary>
    public interface ITrainingTool
    {
        /// <summary>Human-readable label shown in the dropdown.</summary>
        string Name { get; }

        /// <summary>Whether the tool can do useful work right now. When false,
        /// selecting it shows a notification instead of opening a window.</summary>
        bool IsAvailable(TrainingToolContext context, out string reason);

        /// <summary>
        /// Opens the tool's window with the given context.
        /// </summary>
        void Open(TrainingToolContext context);
    }
}
