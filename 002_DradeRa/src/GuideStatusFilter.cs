/// <summary>
/// Guide filter: published guides only, which is 0 and the default, or all guides.
/// </summary>
public enum GuideStatusFilter
{
    PublishedOnly,
    All
}
