namespace JalteLio.Companion.Signals;

/// <summary>
/// Something that happened somewhere in the outside world.
///
/// All a Signal says is that an event occurred. The companion asks one question of
/// whatever raised it: is this the moment that makes a note worth showing?
///
/// Signal sources describe what they saw. The companion turns that into help over
/// what the player was already doing.
///
/// Widening the vocabulary is a deliberately cheap step - a string name, not a new
/// type - so a new source can speak before the rule logic has caught up with it.
/// </summary>
internal sealed record Signal(string Name, IReadOnlyDictionary<string, object>? Data = null)
{
    /// <summary>
    /// The name alone stands for the signal in log lines and interpolated messages, so Data never
    /// shows up there.
    /// </summary>
    public override string ToString() => Name;
}

/// <summary>
/// Fans many signal sources into one stream. Sources can fail independently - one source
/// failing to start or stop never stops the others.
/// </summary>
internal sealed class SignalHub : IDisposable
{
    /// <summary>
    /// Sources are started, stopped and disposed in the order they were added.
    /// </summary>
    private readonly List<ISignalSource> _sources = [];

    public event Action<Signal>? SignalRaised;

    public IReadOnlyList<ISignalSource> Sources => _sources;

    /// <summary>Chainable, so a composition root reads top to bottom: add a source, add the next.</summary>
    public SignalHub Add(ISignalSource source)
    {
        // The hub subscribes before the source is started, so nothing a source raises after
        // StartAll is lost.
        source.SignalRaised += Forward;
        _sources.Add(source);
        return this;
    }

    public void StartAll()
    {
        foreach (var source in _sources)
        {
            // A failure is logged and the loop moves on, so one broken source never keeps the rest
            // from starting.
            try { source.Start(); }
            catch (Exception ex) { Log.Error($"Signal source '{source.Name}' failed to start.", ex); }
        }
    }

    public void StopAll()
    {
        foreach (var source in _sources)
        {
            // Failures are caught per source, so every source still gets its Stop call.
            try { source.Stop(); }
            catch (Exception ex) { Log.Error($"Signal source '{source.Name}' failed to stop.", ex); }
        }
    }

    private void Forward(Signal signal) => SignalRaised?.Invoke(signal);

    public void Dispose()
    {
        foreach (var source in _sources)
        {
            // The hub unsubscribes before disposing, so a source that raises while shutting down
            // no longer reaches SignalRaised.
            source.SignalRaised -= Forward;
            source.Dispose();
        }
        // Once cleared, a later StartAll or StopAll does nothing.
        _sources.Clear();
    }
}
