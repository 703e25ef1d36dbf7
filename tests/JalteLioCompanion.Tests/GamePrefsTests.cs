using System.Diagnostics;
using System.Reflection;
using Xunit;

namespace JalteLio.Companion.Tests;

/// <summary>
/// The join of the game and the companion through PlayerPrefs: the game's handshake and a pref it keeps, written through
/// the Unity stand-in as the Windows player (the host's setting), are read back by the companion's PlayerPrefsReader.
/// The game and the stand-in are netstandard2.1, which Mono runs, so they are loaded from beside the tests.
/// </summary>
public sealed class GamePrefsTests : CompanionTest
{
    [Fact]
    public void PlayerPrefsTheGameSaves_AsTheWindowsPlayer_AreReadByTheCompanion()
    {
        var unity = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnityEngine.dll"));
        var game = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DradeRa.dll"));
        Type application = unity.GetType("UnityEngine.Application"), prefs = unity.GetType("UnityEngine.PlayerPrefs");
        Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", DataDirectory);
        application.GetProperty("platform")!.SetValue(null, Enum.Parse(unity.GetType("UnityEngine.RuntimePlatform"), "WindowsPlayer"));
        application.GetProperty("companyName")!.SetValue(null, Config().PlayerPrefsCompany);
        application.GetProperty("productName")!.SetValue(null, "JalteLio");

        prefs.GetMethod("SetInt", [typeof(string), typeof(int)])!.Invoke(null, [PlayerPrefKeys.LAST_SELECTED_TRAINING, 3]);
        game.GetType("CompanionHandshake")!.GetMethod("Publish")!.Invoke(null, ["player-1"]);

        var reader = new PlayerPrefsReader(Config().PlayerPrefsCompany);
        Assert.Equal(Process.GetCurrentProcess().MainModule!.FileName, reader.GetString(PlayerPrefKeys.PLAYER_EXE_PATH, null));
        Assert.Equal("player-1", reader.GetString(PlayerPrefKeys.CACHED_PLAYER_KEY, null));
        Assert.Equal(3, reader.GetInt(PlayerPrefKeys.LAST_SELECTED_TRAINING));
    }
}
