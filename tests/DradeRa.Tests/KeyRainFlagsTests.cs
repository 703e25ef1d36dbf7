// The key-rain warm-up's spawn flags, kept with the player's settings document.
public class KeyRainFlagsTests
{
    [Fact]
    public async Task FlagsAreSavedWithTheSettingsAndCompletedWithTheDefaults()
    {
        PlayerDB.userData = UserData.CreateDefaultUserData(await StandIns.SignInNewAccount());
        await PlayerDB.LoadUserSettings();
        Dictionary<KeyAction, bool> defaults = KeyCoordinationKeySpawns.GetKeyCoordinationActionsListFromSavedFlags();
        KeyAction switchedOff = defaults.Keys.First();

        KeyCoordinationKeySpawns.SaveKeyRainFlagsFromDictionary(new Dictionary<KeyAction, bool> { [switchedOff] = false });
        Assert.True(await PlayerDB.SaveUserSettings());
        await PlayerDB.LoadUserSettings();
        Dictionary<KeyAction, bool> loaded = KeyCoordinationKeySpawns.GetKeyCoordinationActionsListFromSavedFlags();

        Assert.True(defaults.Count > 1 && defaults.Values.All(spawn => spawn));
        Assert.False(loaded[switchedOff]);
        Assert.Equal(defaults.Keys.OrderBy(action => action), loaded.Keys.OrderBy(action => action));
        Assert.All(loaded.Where(flag => flag.Key != switchedOff), flag => Assert.True(flag.Value));
    }
}
