using System.Text;
using CompanionServices;
using JalteLio.Companion;
using Microsoft.Win32;
using Xunit;

// The companion keeps its data folder in a process-wide setting, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalteLio.Companion.Tests;

/// <summary>
/// Gives each test its own data folder, its own PlayerPrefs registry key, and the local sheet and
/// analytics services, all on this machine.
/// </summary>
public abstract class CompanionTest : IDisposable
{
    internal const string SHEET =
        "LANGUAGE CODE\ten\tes\n" +
        "COMPANION.DAILY_TITLE\tTime to train\tHora de entrenar\n" +
        "COMPANION.DAILY_BODY\tLast: {player.lastTraining}\tUltimo: {player.lastTraining}\n" +
        "COMPANION.QUEUE_TITLE\tIn the queue?\t\n" +
        "COMPANION.QUEUE_BODY\tA quiz while you wait.\tUn quiz mientras esperas.\n" +
        "COMPANION.POST_GAME_TITLE\tGood game\tBuena partida\n" +
        "COMPANION.POST_GAME_BODY\tTrain it.\tEntrena.\n" +
        "OTHER.KEY\tnot asked for\t\n";

    private readonly string? _previousData = Environment.GetEnvironmentVariable(Paths.DATA_DIRECTORY_VARIABLE);
    private readonly SynchronizationContext? _previousContext = SynchronizationContext.Current;
    private readonly string _company = "JalteLioTest" + Guid.NewGuid().ToString("N");
    private LocalServices? _services;

    protected CompanionTest()
    {
        DataDirectory = Path.Combine(Path.GetTempPath(), "companion-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDirectory);
        Environment.SetEnvironmentVariable(Paths.DATA_DIRECTORY_VARIABLE, DataDirectory);
    }

    protected string DataDirectory { get; }

    protected LocalServices Services
    {
        get
        {
            if (_services == null)
            {
                var sheet = Path.Combine(DataDirectory, "sheet.tsv");
                File.WriteAllText(sheet, SHEET);
                _services = new LocalServices(sheet);
            }
            return _services;
        }
    }

    internal CompanionConfig Config()
    {
        return new CompanionConfig
        {
            AnalyticsProjectId = "test-project",
            AnalyticsCollectUrl = Services.CollectUrl,
            LocalizationSheetId = "test-sheet",
            LocalizationSheetBaseUrl = Services.SheetBaseUrl,
            LeagueClientNames = [],
            LeagueGameNames = [],
            PlayerPrefsCompany = _company,
        };
    }

    /// <summary>Writes PlayerPrefs as the player does: strings as UTF-8 bytes, ints as DWORDs, names suffixed "_h" and a hash.</summary>
    protected void WritePrefs(string product, params (string Key, object Value)[] prefs)
    {
        using var key = Registry.CurrentUser.CreateSubKey($@"Software\{_company}\{product}");
        foreach (var (name, value) in prefs)
        {
            uint hash = 5381;
            foreach (var c in name)
                hash = (hash * 33) ^ c;
            if (value is string text)
                key.SetValue($"{name}_h{hash}", Encoding.UTF8.GetBytes(text + "\0"), RegistryValueKind.Binary);
            else
                key.SetValue($"{name}_h{hash}", value, RegistryValueKind.DWord);
        }
    }

    /// <summary>Runs the Windows Forms messages of this thread until the condition holds.</summary>
    protected static bool PumpUntil(Func<bool> condition, int milliseconds = 5000)
    {
        var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
        while (!condition())
        {
            if (DateTime.UtcNow > until)
                return false;
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return true;
    }

    public void Dispose()
    {
        _services?.Dispose();
        try { Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + _company); } catch (ArgumentException) { }
        Environment.SetEnvironmentVariable(Paths.DATA_DIRECTORY_VARIABLE, _previousData);
        SynchronizationContext.SetSynchronizationContext(_previousContext);
        try { Directory.Delete(DataDirectory, recursive: true); } catch (IOException) { }
    }
}
