/// <summary>
/// Eight challenge activator values, from TrainingCompleted at 0 through Health at 7.
/// </summary>
public enum ChallengeActivator
{
	TrainingCompleted,
	Challenge,
	Feedback,
	Login,
	Statistics,
	Tutorial,
	Guide,
	Health
}
