/// <summary>
/// Eight tutorial kinds; _MAX equals 8, their count.
/// </summary>
public enum TutorialType
{
    Intro,
    Training,
    Statistics,
    Health,
    Videoguides,
    Tests,
    Routine_Evaluation,
    Routine_Generation,
    _MAX
}
