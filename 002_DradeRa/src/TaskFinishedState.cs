// This enum is used to know what was the game state when the task is finished


public enum TaskFinishedState
{
    /// <summary>
    /// Lowercase members; renaming one changes its text.
    /// </summary>
    completed,
    retry,
    exit,
    applicationClosed,
    nextTask,
    levelUp,
    levelDown
}
