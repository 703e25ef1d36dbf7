using System;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;

namespace Companion
{
    /// <summary>
    /// Asks the installed Companion about <i>its own</i> login entry.
    ///
    /// The executable's path comes from <see cref="CompanionState"/> rather than from a guess
    /// or a registry lookup. If there is no executable, or its state is unreadable, the answer
    /// is "not enabled" and the request does nothing.
    /// </summary>
    public static class CompanionAutostart
    {
        /// <summary>
        /// The two arguments the Companion is launched with. RequestEnabled passes exactly one of
        /// them and never both.
        /// </summary>
        public const string ENABLE_ARGUMENT = "--enable-autostart";
        public const string DISABLE_ARGUMENT = "--disable-autostart";

        /// <summary>
        /// Learns whether the Companion is installed, and whether the Companion itself holds
        /// the login entry.
        /// </summary>
        ///
        /// <returns>
        /// <c>true</c> when the state exists and names an executable. <paramref name="enabled"/>
        /// and <paramref name="executablePath"/> are filled in only in that case.
        /// </returns>
        public static bool TryGetState(out bool enabled, out string executablePath)
        {
            // The outputs are reset first, so a false return always leaves them at false and
            // empty.
            enabled = false;
            executablePath = string.Empty;

            var state = CompanionState.Load();
            // A state file that names a missing executable counts the same as no state file. A
            // leftover file from an old install therefore never leads to a launch.
            if (state == null || !state.HasExecutable)
            {
                return false;
            }

            enabled = state.AutostartEnabled;
            executablePath = state.ExecutablePath;
            return true;
        }

        /// <summary>
        /// Learns whether the Companion holds the login entry.
        /// </summary>
        ///
        /// <param name="fallback">
        /// Answered when the Companion cannot be asked. Defaults to <c>false</c> - "it will not
        /// start".
        /// </param>
        public static bool IsEnabled(bool fallback = false)
        {
            // Only the flag matters here, so the path is discarded.
            return TryGetState(out var enabled, out _) ? enabled : fallback;
        }

        /// <summary>
        /// Asks the Companion to create (<paramref name="enabled"/> = <c>true</c>) or remove
        /// (<c>false</c>) its login entry.
        ///
        /// Fire-and-forget: the answer is not awaited.
        /// </summary>
        ///
        /// <returns>
        /// <c>true</c> when the Companion was launched.
        /// </returns>
        public static bool RequestEnabled(bool enabled)
        {
            // With no executable present there is nothing to launch, so the request stops here and
            // reports false.
            if (!TryGetState(out _, out var executablePath))
            {
                Debug.LogWarning(">>>CompanionAutostart: No companion to ask - nothing readable at " + CompanionPaths.StatePath + ".");
                return false;
            }

            try
            {
                // The executable is started directly, with no shell and no window. Its own folder
                // is the working directory, so any relative paths it uses resolve beside it.
                var startInfo = new ProcessStartInfo(executablePath, enabled ? ENABLE_ARGUMENT : DISABLE_ARGUMENT)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(executablePath) ?? string.Empty
                };

                // Only the start itself is checked. The handle is disposed at once, and the
                // process's exit or result is never read.
                using (var process = Process.Start(startInfo))
                {
                    if (process != null)
                    {
                        return true;
                    }
                }

                Debug.LogWarning(">>>CompanionAutostart: '" + executablePath + "' did not start.");
                return false;
            }
            catch (Exception exception)
            {
                // Any launch exception is logged and turned into false. It never reaches the
                // caller.
                Debug.LogError(">>>CompanionAutostart: Failed to launch '" + executablePath + "'. " + exception.Message);
                return false;
            }
        }
    }
}
