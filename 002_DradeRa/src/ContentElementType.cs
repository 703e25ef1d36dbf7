/// <summary>
/// Content element kinds, with Video as the only member at value 0.
/// </summary>
public enum ContentElementType
{
	Video
}
