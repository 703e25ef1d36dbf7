using System.Collections.Generic;

/// <summary>
/// Strategy that defines how CC entries are applied and removed on an actor.
/// </summary>
internal interface ICCStrategy
{
    /// <summary>
    /// The list is read-only, so Apply cannot add or remove entries.
    /// </summary>
    void Apply(Actor owner, IReadOnlyList<CCEntry> entries);
    void Remove(Actor owner);
}
