// G13 settings: an input file chosen through the file browser (SFB) is imported into the key map by the settings'
// import button, the map in use changes and the player's settings document keeps it; the sound settings saved by the
// audio manager are the ones it starts with next time.
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G13SettingsTests
    {
        [Fact]
        public void ImportedInputFileRebindsKeysAndIsSaved()
        {
            StartSignedIn();
            Wait(PlayerDB.LoadUserSettings());
            InputManager.LoadKeyMap();
            string file = Path.Combine(TempFolder("input"), "input.ini");
            File.WriteAllText(file, "[GameEvents]\r\nevtCastSpell1=[Shift][w],[9]\r\nevtCastSpell2=[Unknownkey]\r\n");
            StandaloneFileBrowser.Answer = new[] { file };

            Button import = null;
            FrameLoop.Build(() =>
            {
                Cursor();
                var importer = Add<LoLInputImporter>("Importer");
                Set(importer, "keyBindChangerManager", Add<KeyBindChanger>("KeyBinds"));
                Set(importer, "importButton", import = Add<Button>("Import", importer.transform));
                Set(importer, "infoButton", Add<Button>("Info", importer.transform));
            });
            FrameLoop.Tick(0.02f);
            CursorController.instance.Initialize();

            import.onClick.Invoke();
            var until = DateTime.UtcNow.AddSeconds(2);
            while (InputManager.GetKeyCastByAction(KeyAction.evtCastSpell1).firstKeyBind.mainKey != KeyCode.W && DateTime.UtcNow < until) { FrameLoop.Tick(0.02f); Thread.Sleep(1); }

            var cast = InputManager.GetKeyCastByAction(KeyAction.evtCastSpell1);
            Assert.Equal(KeyCode.W, cast.firstKeyBind.mainKey);
            Assert.True(cast.firstKeyBind.additionalKeys[(int)AdditionalModifier.SHIFT]);
            Assert.Equal(KeyCode.Alpha9, cast.secondKeyBind.mainKey);
            Assert.NotEqual(KeyCode.None, InputManager.GetKeyCastByAction(KeyAction.evtCastSpell2).firstKeyBind.mainKey);
            Wait(PlayerDB.LoadUserSettings());
            Assert.Equal(KeyCode.W, PlayerDB.userData.settings.keyMapping[(int)KeyAction.evtCastSpell1].firstKeyBind.mainKey);
        }

        [Fact]
        public void SoundSettingsAreKeptForTheNextStart()
        {
            Start();
            AudioManager Audio()
            {
                AudioManager audio = null;
                FrameLoop.Build(() =>
                {
                    var go = new GameObject("Audio");
                    for (int i = 0; i < 3; i++) go.AddComponent<AudioSource>();
                    audio = go.AddComponent<AudioManager>();
                });
                audio.Initialize();
                return audio;
            }
            var sources = Audio().GetComponents<AudioSource>();
            Assert.Equal(AudioManager.DEFAULT_MUSIC_VOLUME / 100f, sources[0].volume, 3);

            AudioManager.instance.SetMusicVolume(55);
            AudioManager.instance.SetEffectsSourceMuted(true);
            PlayerPrefs.Save();
            FrameLoop.Reset();

            sources = Audio().GetComponents<AudioSource>();
            Assert.Equal(0.55f, sources[0].volume, 3);
            Assert.False(sources[0].mute);
            Assert.True(sources[1].mute && sources[2].mute);
        }
    }
}
