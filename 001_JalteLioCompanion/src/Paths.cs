namespace JalteLio.Companion;

/// <summary>
/// Where the companion keeps its files: the folder the game's CompanionPaths.DataDirectory names
/// (LocalApplicationData/JalteLio/Companion), or the folder in JALTELIO_COMPANION_DATA when set.
/// </summary>
internal static class Paths
{
    public const string DATA_DIRECTORY_VARIABLE = "JALTELIO_COMPANION_DATA";

    public static string DataDirectory
    {
        get
        {
            var overridden = Environment.GetEnvironmentVariable(DATA_DIRECTORY_VARIABLE);
            return string.IsNullOrWhiteSpace(overridden)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalteLio", "Companion")
                : overridden!;
        }
    }
}
