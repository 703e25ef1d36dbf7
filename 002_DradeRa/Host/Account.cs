// Part of the host example: the account's own jobs. The login panels' parts: the sign-in panel's forgot-password popup
// (LoginForgotPasswordPopUp: the Firebase Auth stand-in's reset mail), its Google button and the panel that waits for the
// browser (with its cancel), its e-mail-link mode and the connection panel that waits for the sign-in token
// (ServerConnectionPanel), served by the login-mail stand-in (stubs/LoginMail) that the host starts on a free port of
// 127.0.0.1 and that URLs/ServerURLs is pointed at. The profile's change-password popup and avatar picker. The update
// popup that the software status handler opens when the operator's status names a newer version; an update URL on this
// machine is served by the host from the file of that name beside the operator's file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Firebase.Auth;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Account
    {
        /// <summary>The password the password visit sets (and sets back from).</summary>
        const string ChangedPassword = "Warmup3Start";
        static LoginMail.LoginMailServer _mail;
        static string _lastError;

        /// <summary>Starts the login-mail stand-in for the run and points URLs/ServerURLs at it, and serves the operator's
        /// update when its URL is on this machine; after the Resources are registered.</summary>
        public static IDisposable Start(string data, string operatorFile)
        {
            _mail = new LoginMail.LoginMailServer(Path.Combine(data, "login-mail"));
            var urls = Resources.Load<ServerUrls>("URLs/ServerURLs");
            foreach (string field in new[] { "_signInEmailLocalUrl", "_signInEmailServerUrl", "_webSocketLocalPort", "_webSocketServerPort" })
                Set(urls, field, new UriBuilder((string)Get(urls, field)) { Port = new Uri(_mail.Url).Port }.Uri.ToString().TrimEnd('/'));
            Console.WriteLine($"[host] login-mail stand-in: {_mail.Url} (sign-in e-mail {urls.SignInEmail}, WebSocket {urls.WebSocketPort})");
            // The errors the game logs (the mistakes' messages that no text shows).
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Error) _lastError = message; };
            HttpListener update = ServeUpdate(operatorFile);
            return new Rankings.Stop(() => { _mail.Dispose(); update?.Close(); });
        }

        /// <summary>The operator's update download when SoftwareStatus/Live's update URL is on this machine: the file of
        /// that name beside the operator's file.</summary>
        static HttpListener ServeUpdate(string operatorFile)
        {
            var status = Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document("SoftwareStatus/Live").GetSnapshotAsync().Result.ToDictionary();
            if (status == null || !(status.TryGetValue("updateUrl", out object address) && address is string text) ||
                !Uri.TryCreate(text, UriKind.Absolute, out Uri url) || !url.IsLoopback) return null;
            string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(operatorFile)), Path.GetFileName(url.AbsolutePath));
            var listener = new HttpListener();
            listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine($"[host] the operator's update at {url}: {file}");
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    bool found = context.Request.Url.AbsolutePath == url.AbsolutePath && File.Exists(file);
                    context.Response.StatusCode = found ? 200 : 404;
                    if (found) using (FileStream stream = File.OpenRead(file)) stream.CopyTo(context.Response.OutputStream);
                    context.Response.Close();
                }
            });
            return listener;
        }

        public static void DefinePrefabs()
        {
            DefinePrefab("LoginForgotPasswordPopUp", () =>
            {
                var popUp = Node<LoginForgotPasswordPopUp>("LoginForgotPasswordPopUp", null);
                popUp.emailBox = Node("EmailBox", popUp.transform);
                popUp.emailForgotPassword = Node<TMP_InputField>("Email", popUp.emailBox.transform, typeof(Image));
                popUp.errorEmailForgotPassword = Node("EmailError", popUp.emailBox.transform);
                Button("SendButton", popUp.emailBox.transform, popUp.SendResetPasswordEmail);
                popUp.endBox = Node("EndBox", popUp.transform);
                popUp.endBox.SetActive(false);
                Button("CloseButton", popUp.transform, popUp.OnClosePopUp);
                return popUp.gameObject;
            });
            DefinePrefab("ChangePasswordPopUp", () =>
            {
                var popUp = Node<ChangePasswordPopUp>("ChangePasswordPopUp", null);
                popUp.oldPassword = Node<TMP_InputField>("OldPassword", popUp.transform, typeof(Image));
                popUp.newPassword = Node<TMP_InputField>("NewPassword", popUp.transform, typeof(Image));
                popUp.repeatNewPassword = Node<TMP_InputField>("RepeatNewPassword", popUp.transform, typeof(Image));
                popUp.errorTMP = Node<TextMeshProUGUI>("Error", popUp.transform);
                Button("ChangeButton", popUp.transform, popUp.OnChangePassword);
                Button("CloseButton", popUp.transform, popUp.OnClosePopUp);
                return popUp.gameObject;
            });
            // The avatar picker: one toggle per avatar sprite (MainManager's sprite library), next and previous, Save.
            DefinePrefab("SelectAvatar", () =>
            {
                var popUp = Node<SelectAvatar>("SelectAvatar", null);
                popUp.currentProfilePicture = Node<Image>("CurrentAvatar", popUp.transform);
                popUp.avatarToggleGroupLayout = Node<ToggleGroup>("Avatars", popUp.transform);
                popUp.avatarSelectionItemPrefab = Prefab("AvatarIcon");
                Button("NextButton", popUp.transform, popUp.OnSelectNextIcon);
                Button("PreviousButton", popUp.transform, popUp.OnSelectPreviousIcon);
                Button("SaveButton", popUp.transform, popUp.OnSave);
                Button("CloseButton", popUp.transform, popUp.OnClosePopUp);
                return popUp.gameObject;
            });
            DefinePrefab("AvatarIcon", () =>
            {
                var icon = Node<AvatarIcon>("AvatarIcon", null, typeof(Image), typeof(Toggle));
                icon.icon = Node<Image>("Icon", icon.transform);
                return icon.gameObject;
            });
            DefinePrefab("SoftwareStatusPopUpHandler", () =>
            {
                var handler = Node<SoftwareStatusPopUpHandler>("SoftwareStatusPopUpHandler", null);
                Set(handler, "_newUpdatePopUp", Prefab("NewUpdatePopup"));
                return handler.gameObject;
            });
            DefinePrefab("NewUpdatePopup", UpdatePopUp);
            Flow.Visits["avatar"] = VisitAvatar;
            Flow.Visits["password"] = VisitPassword;
            Flow.Visits["signin"] = VisitSignIn;
            Flow.Visits["emaillink"] = VisitEmailLink;
        }

        static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction call)
        {
            var button = Node<Button>(name, parent, typeof(Image));
            OnClick(button, call);
            return button;
        }

        static GameObject Hidden(string name, Transform parent)
        {
            GameObject node = Node(name, parent);
            node.SetActive(false);
            return node;
        }

        /// <summary>The sign-in panel's password mode parts, e-mail-link mode and Google button, and the login panels that
        /// these open (the hook in Scenes' StartupScene).</summary>
        public static void AddToLogin(LoginPanelsController panels, SignInEmailAndPasswordPanel signIn, GameObject canvas)
        {
            Transform t = signIn.transform;
            Button forgot = Button("ForgotPasswordButton", t, signIn.OpenForgotPasswordPopup);
            Set(signIn, "_passwordSectionObjects", new[] { ((TMP_InputField)Get(signIn, "_passwordField")).gameObject, forgot.gameObject });
            Set(signIn, "_forgotPasswordPopUp", Prefab("LoginForgotPasswordPopUp"));
            // Two options (password, e-mail link), as HostAssets.Fill gives a segmented selector.
            Set(signIn, "_modeSelector", Node<SegmentedSelector>("ModeSelector", t));
            Set(signIn, "_submitButtonLabel", Frame.Localized("Label", ((Button)Get(signIn, "_submitButton")).transform));
            Set(signIn, "_googleSignInButton", Node<Button>("GoogleButton", t, typeof(Image)));
            Set(signIn, "_errorText", Node<TextMeshProUGUI>("Error", t));

            // The e-mail link's panel: it waits on the WebSocket for the sign-in token; send again after the countdown, and
            // "use password instead" after a few seconds.
            var connection = Node<ServerConnectionPanel>("ConnectionPanel", canvas.transform);
            connection.gameObject.SetActive(false);
            Set(connection, "_loginPanelsController", panels);
            Button retry = Button("RetryButton", connection.transform, connection.OnRetry);
            Set(connection, "_retryButton", retry);
            Set(connection, "_retryButtonText", Node<TextMeshProUGUI>("Text", retry.transform));
            Set(connection, "_loginWithPasswordSelectableText", Button("UsePasswordButton", connection.transform, connection.OnBackButton).gameObject);
            Button("BackButton", connection.transform, connection.OnBackButton);
            Set(panels, "_connectionPanel", connection.gameObject);

            // Google's panel, shown while the browser is open at the consent screen.
            GameObject google = Hidden("GoogleSignInPanel", canvas.transform);
            Button("CancelButton", google.transform, panels.OnCancelGoogleSignIn);
            Set(panels, "_googleSignInPanel", google);
        }

        static GameObject UpdatePopUp()
        {
            var popUp = Node<NewUpdatePopup>("NewUpdatePopup", null);
            Transform t = popUp.transform;
            Set(popUp, "_title", Node<TextMeshProUGUI>("Title", t));
            Set(popUp, "_text", Node<TextMeshProUGUI>("Text", t));
            Set(popUp, "_updateButton", Button("UpdateButton", t, popUp.OnStartUpdate).gameObject);
            Transform downloading = Hidden("DownloadingPanel", t).transform;
            Set(popUp, "_downloadingPanel", downloading.gameObject);
            Set(popUp, "_downloadingText", Node<TextMeshProUGUI>("Text", downloading));
            Set(popUp, "_loadingSlider", Node<LinealSlider>("Progress", downloading));
            Set(popUp, "_loadingProgressText", Node<TextMeshProUGUI>("Percent", downloading));
            GameObject finish = Hidden("FinishUpdatePanel", t);
            Button("InstallButton", finish.transform, popUp.OnExecuteUpdate);
            Set(popUp, "_finishUpdatePanel", finish);
            Set(popUp, "_updateStartingText", Hidden("UpdateStartingText", t));
            Set(popUp, "_errorsPanel", Hidden("ErrorsPanel", t));
            Button("UpdateManuallyButton", t, popUp.OnUpdateManually);
            Button("ContactSupportButton", t, popUp.OnContactWithSupport);
            return popUp.gameObject;
        }

        // ---------------- the update popup (at start) ----------------

        /// <summary>An outdated build stops at the update popup, which can't be skipped: its links, then Update downloads
        /// the operator's update to the Downloads folder and its install button starts it.</summary>
        public static bool UpdateGame()
        {
            if (!Player.Until(() => PopupsManager.instance?.currentPopup is NewUpdatePopup, 10f)) return Flow.Fail("no update popup");
            var popUp = (NewUpdatePopup)PopupsManager.instance.currentPopup;
            Frame.Say($"update popup: this build {Application.version}, the operator's version {SoftwareStatusManager.SoftwareStatusData.Version}, " +
                      $"'{((TMP_Text)Get(popUp, "_title")).text}', '{((TMP_Text)Get(popUp, "_text")).text}', skippable {popUp.PopUpPriority.Skippable}");
            foreach (string link in new[] { "UpdateManuallyButton", "ContactSupportButton" })
            {
                Flow.Click(Flow.Child(popUp.gameObject, link));
                Frame.Say($"{link} opens {Application.OpenedUrls.LastOrDefault()}");
            }
            var finish = (GameObject)Get(popUp, "_finishUpdatePanel");
            var errors = (GameObject)Get(popUp, "_errorsPanel");
            Flow.Click(Flow.Child(popUp.gameObject, "UpdateButton"));
            if (!Player.Until(() => finish.activeSelf || errors.activeSelf, 60f) || errors.activeSelf) return Flow.Fail("the update was not downloaded: " + _lastError);
            var file = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Downloads", "SetupUG.exe"));
            Frame.Say($"update downloaded: {file.FullName}, {file.Length} bytes");
            _lastError = null;
            Flow.Click(Flow.Child(finish, "InstallButton"));
            Player.Until(() => errors.activeSelf || Application.HasQuit, 10f);
            Frame.Say(Application.HasQuit ? "installer started; the game quit" : $"installer not started (errors panel shown {errors.activeSelf}): {_lastError?.Split(" || ")[0]}");
            return true;
        }

        // ---------------- profile: avatar, password ----------------

        static ProfilePopUp OpenProfile()
        {
            Flow.Click(Flow.Child(MainManager.instance.header, "ProfileButton"));
            Player.Frame();
            return PopupsManager.instance.currentPopup as ProfilePopUp;
        }

        static bool VisitAvatar()
        {
            ProfilePopUp profile = OpenProfile();
            if (profile == null) return Flow.Fail("no profile popup");
            Frame.Say($"avatar at start: {PlayerDB.userData.avatar} (profile picture {profile.profileImage.sprite?.name})");
            Flow.Click(Flow.Child(profile.gameObject, "AvatarButton"));
            if (!(PopupsManager.instance.currentPopup is SelectAvatar select)) return Flow.Fail("no avatar popup");
            string Shown() => $"picture {select.currentProfilePicture.sprite?.name}, icon on " +
                              (select.GetComponentsInChildren<AvatarIcon>().FirstOrDefault(i => i.GetComponent<Toggle>().isOn)?.iconId.ToString() ?? "none");
            Frame.Say($"avatar popup: {select.GetComponentsInChildren<AvatarIcon>().Length} avatars, {Shown()}");
            foreach (string button in new[] { "NextButton", "NextButton", "PreviousButton" })
            {
                Flow.Click(Flow.Child(select.gameObject, button));
                Frame.Say("avatar popup: " + Shown());
            }
            Flow.Click(Flow.Child(select.gameObject, "SaveButton"));
            Player.Frame();
            Frame.Say($"profile picture {profile.profileImage.sprite?.name}");
            Flow.Click(Flow.Child(profile.gameObject, "SaveButton"));
            Player.Wait(1f);
            Frame.Say($"avatar saved: profile document avatar {Frame.Document("v3_Users/" + PlayerDB.PLAYER_KEY)["avatar"]}");
            return PopupsManager.instance.currentPopup == null || Flow.Fail("the profile stayed open");
        }

        /// <summary>Whether a password is the signed-in account's (the player knows theirs: the start's, or the one this
        /// visit set).</summary>
        static bool Accepts(string password) =>
            !FirebaseAuth.DefaultInstance.CurrentUser.ReauthenticateAsync(EmailAuthProvider.GetCredential(Flow.Email, password)).IsFaulted;

        static string CurrentPassword() => Accepts(Flow.Password) ? Flow.Password : ChangedPassword;

        static bool VisitPassword()
        {
            string current = CurrentPassword(), changed = current == Flow.Password ? ChangedPassword : Flow.Password;
            ProfilePopUp profile = OpenProfile();
            if (profile == null) return Flow.Fail("no profile popup");
            Flow.Click(Flow.Child(profile.gameObject, "EditPasswordButton"));
            if (!(PopupsManager.instance.currentPopup is ChangePasswordPopUp popUp)) return Flow.Fail("no change-password popup");
            // The mistake first: a wrong current password.
            foreach (string old in new[] { "Wrong" + current, current })
            {
                Flow.Type(popUp.oldPassword, old);
                Flow.Type(popUp.newPassword, changed);
                Flow.Type(popUp.repeatNewPassword, changed);
                Flow.Click(Flow.Child(popUp.gameObject, "ChangeButton"));
                Player.Wait(0.5f);
                bool open = PopupsManager.instance.currentPopup == popUp;
                Frame.Say($"change password, current password typed {old}: popup open {open}{(open ? $", error '{popUp.errorTMP.text}'" : "")}; " +
                          $"the account takes {(Accepts(current) ? current : Accepts(changed) ? changed : "neither")}");
            }
            if (PopupsManager.instance.currentPopup is ChangePasswordPopUp) return Flow.Fail("the password was not changed");
            Flow.Click(Flow.Child(profile.gameObject, "CancelButton"));
            return true;
        }

        // ---------------- the login panels: forgot password, Google, password, e-mail link ----------------

        /// <summary>The settings' exit button, the Exit popup's Logout: back to the login panels.</summary>
        static SignInEmailAndPasswordPanel LogOut()
        {
            Flow.Click(Flow.Child(MainManager.instance.footer.gameObject, "SettingsButton"));
            Player.Frame();
            Flow.Click(((SettingsPopUp)PopupsManager.instance.currentPopup).exitButton.gameObject);
            Flow.Click(Flow.Child(PopupsManager.instance.currentPopup.gameObject, "LogoutButton"));
            Player.Until(() => Object.FindObjectOfType<SignInEmailAndPasswordPanel>() != null && LoginPanelsController.Instance.IsShown(), 30f);
            var signIn = Object.FindObjectOfType<SignInEmailAndPasswordPanel>();
            Frame.Say($"logged out: sign-in panel shown {signIn != null}, signed-in user {FirebaseAuth.DefaultInstance.CurrentUser?.Email ?? "none"}");
            return signIn;
        }

        static bool VisitSignIn()
        {
            string password = CurrentPassword(), old = password == Flow.Password ? ChangedPassword : Flow.Password;
            SignInEmailAndPasswordPanel signIn = LogOut();
            if (signIn == null) return Flow.Fail("no sign-in panel");

            // Forgot password: an e-mail with no account (the mistake), then the player's.
            Flow.Click(Flow.Child(signIn.gameObject, "ForgotPasswordButton"));
            if (!(PopupsManager.instance.currentPopup is LoginForgotPasswordPopUp forgot)) return Flow.Fail("no forgot-password popup");
            foreach (string email in new[] { "nobody@example.com", Flow.Email })
            {
                _lastError = null;
                Flow.Type(forgot.emailForgotPassword, email);
                Flow.Click(Flow.Child(forgot.gameObject, "SendButton"));
                Player.Wait(0.5f);
                Frame.Say($"forgot password for {email}: end box shown {forgot.endBox.activeSelf}, error {_lastError ?? "none"}");
            }
            Flow.Click(Flow.Child(forgot.gameObject, "CloseButton"));

            // Google: the panel while the browser is open at the consent address, then its cancel.
            Flow.Click(Flow.Child(signIn.gameObject, "GoogleButton"));
            Player.Wait(0.5f);
            var google = (GameObject)Get(LoginPanelsController.Instance, "_googleSignInPanel");
            Frame.Say($"Google sign-in panel shown {google.activeSelf}; browser opened at {Application.OpenedUrls.LastOrDefault()}");
            Flow.Click(Flow.Child(google, "CancelButton"));
            Player.Until(() => signIn.gameObject.activeSelf, 10f);
            Frame.Say($"Google sign-in cancelled: its panel shown {google.activeSelf}, sign-in panel shown {signIn.gameObject.activeSelf}");

            // The e-mail link's panel, and its "use password instead".
            if (!(SendLink(signIn) is ServerConnectionPanel connection)) return false;
            GameObject usePassword = Flow.Child(connection.gameObject, "UsePasswordButton");
            Player.Until(() => usePassword.activeSelf, 10f);
            Flow.Click(usePassword);
            Frame.Say($"use password instead: sign-in panel shown {signIn.gameObject.activeSelf}");
            Flow.Click(Flow.Child(signIn.gameObject, "Option0"));

            // A password that is no longer the account's (the mistake), then the account's.
            var error = (TMP_Text)Get(signIn, "_errorText");
            foreach (string typed in new[] { old, password })
            {
                Flow.Type((TMP_InputField)Get(signIn, "_emailField"), Flow.Email);
                Flow.Type((TMP_InputField)Get(signIn, "_passwordField"), typed);
                Flow.Click(((Button)Get(signIn, "_submitButton")).gameObject);
                Player.Until(() => error.gameObject.activeSelf || Flow.Active("MainScene"), 30f);
                Frame.Say($"sign in with password {typed}: " + (error.gameObject.activeSelf ? $"error '{error.text}'" : "signing in"));
            }
            return SignedIn("password");
        }

        static bool VisitEmailLink()
        {
            SignInEmailAndPasswordPanel signIn = LogOut();
            if (signIn == null) return Flow.Fail("no sign-in panel");
            if (SendLink(signIn) == null) return false;
            // The player opens the mail's link (as their browser would): the stand-in pushes the token to the panel.
            string link = File.ReadAllLines(_mail.MailFile(Flow.Email))[0];
            using (var browser = new System.Net.Http.HttpClient())
                Frame.Say($"e-mail link {link} opened: {browser.GetStringAsync(link).Result}");
            return SignedIn("the e-mail link");
        }

        /// <summary>The e-mail-link mode's submit: the connection panel, and the mail sent (none while the last one's
        /// cooldown runs: its link still signs in).</summary>
        static ServerConnectionPanel SendLink(SignInEmailAndPasswordPanel signIn)
        {
            Flow.Type((TMP_InputField)Get(signIn, "_emailField"), Flow.Email);
            Flow.Click(Flow.Child(signIn.gameObject, "Option1"));
            bool ready = SignInEmailLinkHandler.ReadyToSend;
            Frame.Say($"e-mail link mode: password field shown {((TMP_InputField)Get(signIn, "_passwordField")).gameObject.activeSelf}, " +
                      $"{(ready ? "a mail to send" : $"the last mail's link (send again in {SignInEmailLinkHandler.SecondsRemainingForNextEmail:0} s)")}");
            Flow.Click(((Button)Get(signIn, "_submitButton")).gameObject);
            if (!Player.Until(() => Object.FindObjectOfType<ServerConnectionPanel>() != null, 10f)) { Flow.Fail("no connection panel"); return null; }
            var connection = Object.FindObjectOfType<ServerConnectionPanel>();
            Frame.Say($"connection panel shown; mail in {_mail.MailFile(Flow.Email)}: {(File.Exists(_mail.MailFile(Flow.Email)) ? File.ReadAllText(_mail.MailFile(Flow.Email)).Trim() : "none")}");
            return connection;
        }

        static bool SignedIn(string how)
        {
            if (!Player.Until(() => Flow.Active("MainScene") && MainManager.instance != null, 60f)) return Flow.Fail("not signed in with " + how);
            Player.Wait(0.5f);
            Frame.Say($"signed in with {how}: {FirebaseAuth.DefaultInstance.CurrentUser.Email}, username {PlayerDB.userData.username}");
            return true;
        }
    }
}
