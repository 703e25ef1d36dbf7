/// <summary>
/// Chooses whether a point is searched for on the navmesh or with physics.
/// </summary>
public enum PointSearchType
{
    NAVMESH,
    PHYSICS
}
