/// <summary>
/// Badge wing sizes: None is 0, then Size1 to Size3 are 1 to 3.
/// </summary>
public enum BadgeWingSize
{
	None,
	Size1,
	Size2,
	Size3
}
