using System.Collections.Generic;
using JalteLio.Companion.Signals;

namespace JalteLio.Companion.Context;

/// <summary>
/// Exposes whether the League client and the League game are running.
/// </summary>
internal sealed class LeagueContextProvider : IContextProvider
{
    private LeagueSignalSource _league;

    public LeagueContextProvider(LeagueSignalSource league)
    {
        _league = league;
    }

    public string Name => "league";

    /// <summary>
    /// Both flags are always written, even when false, so rules see explicit values.
    /// </summary>
    public void Contribute(IDictionary<string, object?> values)
    {
        values["league.clientRunning"] = _league.IsClientRunning;
        values["league.gameRunning"] = _league.IsGameRunning;
    }
}
