/// <summary>
/// Static pending-tutorial flag and type that persist across scene loads. Set records a tutorial to
/// trigger, and Clear restores the _MAX sentinel with the flag off.
/// </summary>
public static class TutorialTriggerData
{
    public static void Set(TutorialType tutorial)
    {
        ShouldTriggerTutorial = true;
        TutorialToTrigger = tutorial;
    }

    public static void Clear()
    {
        ShouldTriggerTutorial = false;
        TutorialToTrigger = TutorialType._MAX;
    }

    public static bool ShouldTriggerTutorial { get; set; } = false;
    public static TutorialType TutorialToTrigger {get; set;} = TutorialType._MAX;
}
