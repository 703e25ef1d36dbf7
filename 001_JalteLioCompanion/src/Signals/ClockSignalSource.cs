namespace JalteLio.Companion.Signals;

/// <summary>Raises clock.tick on every interval, and clock.day.changed first when the local date has moved on.</summary>
internal sealed class ClockSignalSource : ISignalSource
{
    private readonly System.Windows.Forms.Timer _timer = new();
    private string _day = DateTime.Now.ToString("yyyy-MM-dd");

    public ClockSignalSource(CompanionConfig config)
    {
        _timer.Interval = Math.Max(1, config.ClockTickSeconds) * 1000;
        _timer.Tick += (_, _) => Tick();
    }

    public string Name => "clock";

    public event Action<Signal>? SignalRaised;

    public void Start() => _timer.Start();

    public void Stop() => _timer.Stop();

    internal void Tick()
    {
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        if (today != _day)
        {
            _day = today;
            SignalRaised?.Invoke(new Signal(SignalNames.CLOCK_DAY_CHANGED));
        }
        SignalRaised?.Invoke(new Signal(SignalNames.CLOCK_TICK));
    }

    public void Dispose() => _timer.Dispose();
}
