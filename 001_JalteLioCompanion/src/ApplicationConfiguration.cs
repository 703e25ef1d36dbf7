namespace JalteLio.Companion;

/// <summary>What the newer Windows Forms template generates, for net48: visual styles and GDI+ text rendering.</summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
