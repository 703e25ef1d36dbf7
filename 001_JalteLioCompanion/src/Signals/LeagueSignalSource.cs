namespace JalteLio.Companion.Signals;

/// <summary>
/// Polls for the League client and game processes named in the settings and raises a signal each
/// time one of them appears or goes away. The first poll only learns what is already running.
/// </summary>
internal sealed class LeagueSignalSource : ISignalSource
{
    private readonly CompanionConfig _config;
    private readonly System.Windows.Forms.Timer _timer = new();
    private bool _polledOnce;

    public LeagueSignalSource(CompanionConfig config)
    {
        _config = config;
        _timer.Interval = Math.Max(1, config.LeaguePollSeconds) * 1000;
        _timer.Tick += (_, _) => Poll();
    }

    public string Name => "league";

    public bool IsClientRunning { get; private set; }

    public bool IsGameRunning { get; private set; }

    public event Action<Signal>? SignalRaised;

    public void Start()
    {
        if (!_config.LeagueDetectionEnabled)
        {
            Log.Info("League detection is off in the settings.");
            return;
        }
        Poll();
        _timer.Start();
    }

    public void Stop() => _timer.Stop();

    /// <summary>One look at the processes; raises the signals for what changed since the last look.</summary>
    internal void Poll()
    {
        bool client = ProcessProbe.IsAnyRunning(_config.LeagueClientNames);
        bool game = ProcessProbe.IsAnyRunning(_config.LeagueGameNames);
        bool first = !_polledOnce;
        _polledOnce = true;
        bool clientChanged = client != IsClientRunning;
        bool gameChanged = game != IsGameRunning;
        IsClientRunning = client;
        IsGameRunning = game;
        if (first)
            return;
        if (clientChanged)
            Raise(client ? SignalNames.LEAGUE_CLIENT_OPENED : SignalNames.LEAGUE_CLIENT_CLOSED);
        if (gameChanged)
            Raise(game ? SignalNames.LEAGUE_GAME_STARTED : SignalNames.LEAGUE_GAME_ENDED);
    }

    private void Raise(string name)
    {
        Log.Info($"Signal {name}.");
        SignalRaised?.Invoke(new Signal(name));
    }

    public void Dispose() => _timer.Dispose();
}
