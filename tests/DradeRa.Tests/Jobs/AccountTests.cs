// The account's own jobs through the host example (002_DradeRa/Host/Account.cs), as a player reaches them: the profile's
// avatar picker and change-password popup, then the login panels after logging out (forgot password, Google's panel,
// the password and e-mail-link sign-ins with the login-mail stand-in), and the update popup of an outdated build.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DradeRa.Tests.Jobs
{
    /// <summary>Two runs with one data folder: the first visits avatar, password, signin and emaillink; the second, signed
    /// in from the session the e-mail link left, shows the avatar kept.</summary>
    public sealed class AccountRuns : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "dradera-account-" + Guid.NewGuid().ToString("N"));
        public readonly string First, Second;

        public AccountRuns()
        {
            First = VideoGuidesTests.Host(Data, "--visit", "avatar,password,signin,emaillink");
            Second = VideoGuidesTests.Host(Data, "--visit", "avatar");
        }

        public void Dispose() => Directory.Delete(Data, true);
    }

    public class AccountTests : IClassFixture<AccountRuns>
    {
        readonly AccountRuns _runs;

        public AccountTests(AccountRuns runs) => _runs = runs;

        [Fact]
        public void ForgotPasswordSendsTheResetMailOnlyForAnAccount()
        {
            Assert.Contains("[host] forgot password for nobody@example.com: end box shown False, error >>>Error sending password reset email: There is no user record", _runs.First);
            Assert.Contains("[host] forgot password for player@example.com: end box shown True, error none", _runs.First);
        }

        [Fact]
        public void ChangePasswordNeedsTheCurrentOneAndTheNextSignInTakesTheNewOne()
        {
            Assert.Contains("[host] change password, current password typed WrongWarmup2Start: popup open True, error 'The current password is wrong.'; the account takes Warmup2Start", _runs.First);
            Assert.Contains("[host] change password, current password typed Warmup2Start: popup open False; the account takes Warmup3Start", _runs.First);
            Assert.Contains("[host] sign in with password Warmup2Start: error 'Wrong e-mail or password.'", _runs.First);
            Assert.Contains("[host] signed in with password: player@example.com, username Player One", _runs.First);
        }

        [Fact]
        public void TheChosenAvatarIsSavedAndShownAtTheNextRun()
        {
            Assert.Contains("[host] avatar popup: picture Avatar2, icon on 2", _runs.First);
            Assert.Contains("[host] avatar saved: profile document avatar 1", _runs.First);
            Assert.Contains("[host] avatar at start: 1 (profile picture Avatar1)", _runs.Second);
        }

        [Fact]
        public void TheMailedLinkSignsInThroughTheConnectionPanel()
        {
            Match mail = Regex.Match(_runs.First, @"\[login-mail stand-in\] mail to player@example\.com .*: sign-in link (http://127\.0\.0\.1:\d+/api/unity/emailLogin\?code=\w+)");
            Assert.True(mail.Success, "no mail");
            Assert.Contains("[host] use password instead: sign-in panel shown True", _runs.First);
            Assert.Contains($"[host] e-mail link {mail.Groups[1].Value} opened: signed in: return to the game", _runs.First);
            Assert.Contains("[host] signed in with the e-mail link: player@example.com, username Player One", _runs.First);
            Assert.Contains("[host] ===== 2. Remembered account: signed in automatically", _runs.Second);
        }

        [Fact]
        public void GooglesPanelOpensTheConsentPageAndItsCancelEndsIt()
        {
            Assert.Contains("[host] Google sign-in panel shown True; browser opened at https://accounts.google.com/o/oauth2/v2/auth?client_id=", _runs.First);
            Assert.Contains("[host] Google sign-in cancelled: its panel shown False, sign-in panel shown True", _runs.First);
        }

        [Fact]
        public void AnOutdatedBuildShowsTheUpdatePopupAndDownloadsTheUpdate()
        {
            HostFlowTests.InDataFolder(data =>
            {
                // The operator names a newer version and an update served on this machine (from the file beside its copy).
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var setup = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "OperatorSetup.json")));
                setup["SoftwareStatus/Live"] = JObject.Parse($@"{{ ""maintenance"": false, ""version"": ""9.9.9"", ""updateUrl"": ""http://127.0.0.1:{port}/SetupUG.exe"",
                    ""updateData"": {{ ""en"": {{ ""languagePrefix"": ""en"", ""title"": ""9.9.9"", ""description"": ""Faster loading."" }} }} }}");
                Directory.CreateDirectory(data);
                File.WriteAllText(Path.Combine(data, "operator.json"), setup.ToString());
                File.WriteAllBytes(Path.Combine(data, "SetupUG.exe"), new byte[4096]);

                string output = VideoGuidesTests.Host(data, "--operator", Path.Combine(data, "operator.json"));
                Assert.Contains("[host] update popup: this build 1.0.0, the operator's version 9.9.9, 'New version: 9.9.9', 'Faster loading.', skippable False", output);
                Assert.Contains($"[host] update downloaded: {data}/Downloads/SetupUG.exe, 4096 bytes", output);
                Assert.Contains("[host] installer not started (errors panel shown True): There was an error opening the installer", output);
            });
        }

        [Fact]
        public void AnOperatorVersionWithABuildTagIsComparedByItsFigures()
        {
            Assert.False(VersionUtilities.IsCurrentVersionUpToDate("9.9.9_Beta"));
        }
    }
}
