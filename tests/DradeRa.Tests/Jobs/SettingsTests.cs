// Settings: in the host's settings popup the player changes the screen, the sound, rebinds a key and imports an input
// file chosen through the file browser (SFB); Save keeps them in the settings document and PlayerPrefs, and the next
// start shows them again.
using Xunit;
using static DradeRa.Tests.HostFlowTests;

namespace DradeRa.Tests.Jobs
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsAndAnImportedInputFileAreFoundAgainOnTheNextStart()
        {
            InDataFolder(data =>
            {
                Directory.CreateDirectory(data);
                string file = Path.Combine(data, "input.ini");
                File.WriteAllText(file, "[GameEvents]\r\nevtCastSpell1=[Shift][w],[9]\r\nevtCastSpell2=[Unknownkey]\r\n");
                string first = RunHost("--data", data, "--visit", "settings", "--input-file", file);
                Assert.Equal("[host] import message: Your key bindings were imported.", HostLine(first, "import message"));
                Assert.Contains("spell 1 W, spell 3 K", HostLine(first, "settings saved"));

                string shown = HostLine(RunHost("--data", data, "--visit", "settings"), "settings shown");
                foreach (string value in new[] { "screen mode 'Windowed'", "HUD 70", "camera 65", "cursor speed 14", "music 55", "effects 40 (muted True)",
                                                  "spell 1 [LShift + W] / [9]", "spell 3 [K]" })
                    Assert.Contains(value, shown);
            });
        }
    }
}
