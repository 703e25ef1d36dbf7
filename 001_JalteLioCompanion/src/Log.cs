namespace JalteLio.Companion;

/// <summary>The companion's log: companion.log in the data folder, also echoed to the console.</summary>
internal static class Log
{
    private static readonly object _lock = new();

    public static string FilePath => Path.Combine(Paths.DataDirectory, "companion.log");

    public static void Info(string message) => Write("INFO", message);

    public static void Warn(string message) => Write("WARN", message);

    public static void Error(string message, Exception? exception = null) =>
        Write("ERROR", exception == null ? message : message + " " + exception);

    private static void Write(string level, string message)
    {
        var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}";
        lock (_lock)
        {
            Console.WriteLine(line);
            try
            {
                Directory.CreateDirectory(Paths.DataDirectory);
                File.AppendAllText(FilePath, line + Environment.NewLine);
            }
            catch
            {
                // A log that cannot be written must never take the companion down.
            }
        }
    }
}
