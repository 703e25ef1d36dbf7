// G14 localisation: the language chosen in the game reaches the texts on screen, the preferences and the player's
// profile, and comes back from the profile on the next load.
using TMPro;
using UnityEngine;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G14LocalisationTests
    {
        [Fact]
        public void ChangingLanguageRelabelsTextsAndIsKeptInTheProfile()
        {
            FrameLoop.RegisterResource("Localization/Translations/es", new TextAsset("{\"LANGUAGE_es\":\"Español\",\"LOGIN.LOG_IN\":\"Entrar\"}"));
            StartSignedIn();
            TextMeshProUGUI label = null;
            FrameLoop.Build(() =>
            {
                label = Add<TextMeshProUGUI>("Label");
                label.gameObject.AddComponent<LocalizedTMP>().key = "LOGIN.LOG_IN";
            });
            FrameLoop.Tick(0.02f);
            Assert.Equal("Log in", label.text);

            var languages = LocalizationManager.instance.GetAvailableLanguages();
            LocalizationManager.instance.ChangeLanguage(languages.IndexOf("es"));
            FrameLoop.Tick(0.02f);

            Assert.Equal("Entrar", label.text);
            Assert.Equal("es", PlayerPrefs.GetString("languageSufix"));
            Assert.Equal("es", Doc("v3_Users/" + PlayerDB.PLAYER_KEY)["language"]);
            Wait(PlayerDB.LoadUserData());
            Assert.Equal("es", PlayerDB.userData.language);
        }

        [Fact]
        public void UnknownLanguageFallsBackToEnglishAndMissingKeysAreKept()
        {
            Start();
            LocalizationManager.instance.ChangeLanguage("xx");
            Assert.Equal("en", LocalizationManager.instance.GetCurrentLanguageLocalizationSufix());
            Assert.Equal("Log in", LocalizationManager.instance.GetLocalizedValue("LOGIN.LOG_IN"));
            Assert.Equal("NO.SUCH.KEY", LocalizationManager.instance.GetLocalizedValue("NO.SUCH.KEY"));
            Assert.Contains("NO.SUCH.KEY", LocalizationManager.instance.GetMissingKeys());
        }
    }
}
