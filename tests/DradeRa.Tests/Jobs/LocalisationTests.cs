// Localisation: the language chosen in the host's settings relabels what they show, reaches the preferences and the
// player's profile, and is the language of the next start.
using UnityEngine;
using Xunit;
using static DradeRa.Tests.HostFlowTests;
using static DradeRa.Tests.Jobs.GameSetUp;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class LocalisationTests
    {
        [Fact]
        public void ChangingLanguageRelabelsTextsAndIsKeptInTheProfile()
        {
            InDataFolder(data =>
            {
                string first = RunHost("--data", data, "--visit", "language");
                Assert.Contains("screen modes [Pantalla completa, Sin bordes, Ventana]", HostLine(first, "settings show"));
                Assert.Equal("[host] language kept: PlayerPrefs es, profile es", HostLine(first, "language kept"));
                Assert.Equal("[host] language at start: es (profile: 'es')", HostLine(RunHost("--data", data, "--visit", "language"), "language at start"));
            });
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
