/*
 * Main applies any autostart switch from the command line, then uses a named mutex to allow one
 * running instance, then runs the tray context until it exits.
 */
namespace JalteLio.Companion;

internal static class Program
{
    private const string MUTEX_NAME = "JalteLio.Companion.SingleInstance";
    private const string ENABLE_AUTOSTART_ARG = "--enable-autostart";
    private const string DISABLE_AUTOSTART_ARG = "--disable-autostart";

    [STAThread]
    private static void Main(string[] args)
    {
        // Toggle autostart on request; disabling exits afterwards, enabling continues into the app.
        var enable = args.Contains(ENABLE_AUTOSTART_ARG, StringComparer.OrdinalIgnoreCase);
        var disable = args.Contains(DISABLE_AUTOSTART_ARG, StringComparer.OrdinalIgnoreCase);
        // When both switches are passed, neither is applied and startup continues.
        if (enable && disable)
        {
            Log.Warn($"{ENABLE_AUTOSTART_ARG} and {DISABLE_AUTOSTART_ARG} were both passed - ignoring both.");
        }
        else if (disable)
        {
            Autostart.SetEnabled(false);
            // Returns before the mutex check, so disabling works even while another instance is
            // running.
            return;
        }
        else if (enable)
        {
            Autostart.SetEnabled(true);
        }

        // The using keeps the mutex held until Application.Run returns.
        using var mutex = new InstanceMutex(initiallyOwned: true, MUTEX_NAME, out var createdNew);
        if (!createdNew)
        {
            Log.Info("Another companion instance is already running. Exiting.");
            return;
        }

        try
        {
            ApplicationConfiguration.Initialize();
            Application.Run(new TrayContext());
        }
        catch (Exception ex)
        {
            Log.Error("Companion terminated unexpectedly.", ex);
            // Rethrown after logging so the crash still surfaces.
            throw;
        }
    }
}
