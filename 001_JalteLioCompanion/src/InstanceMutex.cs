using System.Diagnostics;

namespace JalteLio.Companion;

/// <summary>
/// The single-instance lock. On .NET Framework it is the named mutex itself; Mono keeps named
/// mutexes inside one process, so there it stands in with a pid file in the data folder, held while
/// the process that wrote it is alive.
/// </summary>
internal sealed class InstanceMutex : IDisposable
{
    private readonly Mutex? _mutex;
    private readonly string? _pidFile;

    public InstanceMutex(bool initiallyOwned, string name, out bool createdNew)
    {
        if (Type.GetType("Mono.Runtime") == null)
        {
            _mutex = new Mutex(initiallyOwned, name, out createdNew);
            return;
        }

        var path = Path.Combine(Paths.DataDirectory, name + ".pid");
        createdNew = !IsHeld(path);
        if (createdNew)
        {
            Directory.CreateDirectory(Paths.DataDirectory);
            File.WriteAllText(path, Process.GetCurrentProcess().Id.ToString());
            _pidFile = path;
        }
    }

    private static bool IsHeld(string path)
    {
        try
        {
            if (!File.Exists(path) || !int.TryParse(File.ReadAllText(path), out var pid))
                return false;
            using var process = Process.GetProcessById(pid);
            return !process.HasExited;
        }
        catch (ArgumentException)
        {
            // No process has that id any more.
            return false;
        }
    }

    public void Dispose()
    {
        _mutex?.Dispose();
        if (_pidFile != null)
            File.Delete(_pidFile);
    }
}
