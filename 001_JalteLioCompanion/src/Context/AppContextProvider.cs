/*
 * Probes whether any configured app process is running and records that sighting in the persisted
 * usage state. Only after that does it read OpenedToday, so the first sighting of the day already
 * reports true.
 */
using System.Collections.Generic;

namespace JalteLio.Companion.Context;

/// <summary>
/// Is the app running, and has it been seen running today?
/// </summary>
internal sealed class AppContextProvider : IContextProvider
{
    private CompanionConfig _config;

    private AppUsageState _usage;

    public AppContextProvider(CompanionConfig config, AppUsageState usage)
    {
        _config = config;
        _usage = usage;
    }

    public string Name => "app";

    public void Contribute(IDictionary<string, object?> values)
    {
        bool isRunning = ProcessProbe.IsAnyRunning(_config.AppNames);
        _usage.Observe(isRunning);

        values["app.running"] = isRunning;
        values["app.openedToday"] = _usage.OpenedToday;
    }
}
