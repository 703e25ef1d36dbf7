/// <summary>
/// Kinds of banner source that BannerBinding pairs with a banner, from Beta (0) to Custom (4).
/// </summary>
public enum BannerSource
{
	Beta,
	New,
	Featured,
	Free,
	Custom
}
