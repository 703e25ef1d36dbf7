namespace JalteLio.Companion.Context;

using System.Collections.Generic;

internal interface IContextProvider {
    /// <remarks>Prefix in the snapshot, for example "player", "league" or "app".</remarks>
    string Name { get; }

    /// <summary>
    /// Adds keys under its Name prefix, like player.language.
    /// </summary>
    void Contribute(IDictionary<string, object> values);
}
