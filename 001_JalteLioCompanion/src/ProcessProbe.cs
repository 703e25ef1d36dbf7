using System.Diagnostics;

namespace JalteLio.Companion;

/// <summary>Plain base-name process lookups (no binary parsing anywhere).</summary>
internal static class ProcessProbe
{
    /// <summary>True if any process with one of the normalised names is running.</summary>
    public static bool IsAnyRunning(IEnumerable<string> processNames)
    {
        // Disposing straight away is fine because only whether a match exists is needed; blank or
        // whitespace names are skipped, so an empty list gives false.
        using var p = FindAnyRunning(processNames);
        return p != null;
    }

    /// <summary>True if a process with the normalised name is running.</summary>
    public static bool IsRunning(string processName) => IsAnyRunning([processName]);

    /// <summary>The first running process whose name matches one of the normalised names, or null.
    /// The caller owns (and must Dispose) the returned process.</summary>
    public static Process? FindAnyRunning(IEnumerable<string> processNames)
    {
        foreach (var n in processNames)
        {
            if (string.IsNullOrWhiteSpace(n)) continue;
            var procs = Process.GetProcessesByName(n);
            if (procs.Length == 0) continue;
            // Only the first match is handed back, so every other Process from the lookup is
            // disposed here; with the loop starting at 1, the returned one stays open.
            for (var i = 1; i < procs.Length; i++)
            {
                procs[i].Dispose();
            }
            return procs[0];
        }
        return null;
    }
}
