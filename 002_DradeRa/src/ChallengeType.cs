/// <summary>
/// Four challenge categories, from Audiovisual at 0 through UG at 3.
/// </summary>
public enum ChallengeType
{
	Audiovisual,
	Effectiveness,
	Training,
	UG
}
