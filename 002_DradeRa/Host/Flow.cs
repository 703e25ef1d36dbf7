// Part of the host example: the scripted input of the game's main flow, given as a player would: clicks on the game's
// own buttons, text typed into its fields, key presses and mouse movement. Each step prints what the game shows.
// First run: the login panels, a new local account through the register panel, a username, the main menu's training
// section (a premium-locked training stays locked: billing answers unpaid), a free training played to its results.
// A second run with the same data folder signs in automatically and shows the saved XP.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Flow
    {
        public const string DefaultTraining = "AIM_WARM_UP";
        internal static string Email = "player@example.com";
        internal const string Password = "Warmup2Start";
        internal static string Username = "Player One";

        /// <summary>The main menu's sections that --visit names, each a scripted visit that clicks the game's own buttons and
        /// prints what the section shows; the host's section files add theirs.</summary>
        public static readonly System.Collections.Generic.Dictionary<string, Func<bool>> Visits =
            new System.Collections.Generic.Dictionary<string, Func<bool>>();

        public static bool Run(string training, string[] visits)
        {
            if (!Enum.TryParse(training, out TrainingKey key)) return Fail("no training key " + training);

            Step("1. StartupScene: managers, Firebase, software status, then sign-in");
            SceneManager.LoadScene("StartupScene");
            if (!Player.Until(() => Active("MainScene") || LoginPanelShown(), 30f)) return Fail("neither the login panels nor the main menu");
            Console.WriteLine($"[host] software status: {SoftwareStatusManager.CurrentStatus}");
            // An outdated build stops at its update popup (Account.cs).
            if (SoftwareStatusManager.CurrentStatus == SoftwareStatusManager.SoftwareStatus.OUTDATED_VERSION) return Account.UpdateGame();

            if (!Active("MainScene"))
            {
                Step("2. No remembered account: register a local account, choose a username");
                if (!Register() || !ChooseUsername()) return false;
            }
            else
            {
                Step("2. Remembered account: signed in automatically");
            }
            // The launch waits for the profile, settings and status loads (and up to 2 s for the billing plans).
            if (!Player.Until(() => Active("MainScene") && MainManager.instance != null, 120f)) return Fail("MainScene did not open");
            ShowProfile();

            Step("3. Main menu: the training section");
            DismissPopups();
            Click(Child(MainManager.instance.header, "TrainingsButton"));
            DismissPopups();
            // The cards are built over a few frames.
            if (!Player.Until(() => Object.FindObjectOfType<TrainingBodyManager>() is TrainingBodyManager b && (bool)Get(b, "_buildComplete"), 10f))
                return Fail("no training cards");
            foreach (TrainingCard card in Cards())
                Console.WriteLine($"[host] card {card.training}{(TrainingStatus.IsTrainingFree(card.training) ? " (free)" : "")}");

            TrainingCard locked = Cards().FirstOrDefault(c => !TrainingStatus.IsTrainingFree(c.training));
            if (locked != null)
            {
                Select(locked);
                var detail = Object.FindObjectOfType<TrainingDetailPanel>();
                Console.WriteLine($"[host] {locked.training}: premium-locked {Get(detail, "_isPremiumLocked")} (subscription valid: {SubscriptionHandler.HasValidSubscription()})");
                Click(PlayButton());
                Player.Wait(1f);
                Console.WriteLine($"[host] {locked.training}: Play keeps the main menu open: {Active("MainScene") && !Active("LoadingTrainingScene")}, " +
                                  $"paywall shown: {(PopupsManager.instance.currentPopup is PaywallPopup paywall ? paywall.name : "none")}");
                if (PopupsManager.instance.currentPopup is PaywallPopup) PopupsManager.instance.Close();
                DismissPopups();
            }

            TrainingCard chosen = Cards().FirstOrDefault(c => c.training == key);
            if (chosen == null) return Fail($"no card for {key}");
            Select(chosen);
            Click(PlayButton());

            Step($"4. LoadingTrainingScene: {key}");
            if (!Player.Until(() => Active("LoadingTrainingScene"), 10f)) return Fail("the training did not start (premium-locked?)");
            if (!Player.Until(() => Object.FindObjectOfType<TrainingSceneLoader>() is TrainingSceneLoader l && (bool)Get(l, "_readyToChange"), 60f))
                return Fail("the training scene did not load");
            Press(KeyCode.Space);

            Step($"5. {key}: played with scripted input");
            if (!Player.Until(() => Object.FindObjectOfType<TrainingParent>() != null, 10f)) return Fail("no training manager");
            if (!Player.Until(() => { Play(key); return Object.FindObjectOfType<ResultsCanvas>() != null; }, 600f)) return Fail("the training did not end");

            ResultsCanvas results = Object.FindObjectOfType<ResultsCanvas>();
            Levels.Watch(results);
            Console.WriteLine("[host] HUD at the end: " + string.Join(", ", Object.FindObjectsOfType<HUDElement>().Where(e => e.gameObject.activeInHierarchy)
                .Select(e => $"{e.scoreType} {((TMP_Text)Get(e, "elementText")).text}")));
            Controls.ShowHitFeedback();
            Player.Wait(2f);
            // What the results screen shows: the score, and the XP gained with the player's XP towards the next level.
            TrainingResultsDisplayer shown = results.trainingResultsDisplayer;
            Console.WriteLine($"[host] results screen: {shown.trainingTitleText.text} {shown.trainingLevelText.text}, " +
                              $"score {((TMP_Text)Get(shown.resultsScoreDisplayer, "_scoreValueText")).text}, " +
                              $"xp {((TMP_Text)Get(shown.resultsXpDisplayer, "_xpGainedText")).text} ({((TMP_Text)Get(shown.resultsXpDisplayer, "_xpText")).text})");
            Rankings.ShowBoard(results);
            // The level track's moment; the footer buttons take input once it has been presented.
            if (!Levels.ShowResults(results)) return false;
            if (visits.Contains("levels") && (results = Levels.PlayOn(results)) == null) return false;

            Step("6. Back to the main menu");
            Click(results.exitButton.gameObject);
            if (!Player.Until(() => Active("MainScene") && MainManager.instance != null, 30f)) return Fail("MainScene did not open");
            ShowProfile();

            foreach (string section in visits)
            {
                if (!Visits.TryGetValue(section, out Func<bool> visit)) return Fail("no section " + section);
                Step("Visit: " + section);
                DismissPopups(); // a tutorial the last section opened (a body shown the first time)
                if (!visit()) return false;
            }
            return true;
        }

        // ---------- sign-in ----------

        static bool LoginPanelShown() => LoginPanelsController.Instance != null && LoginPanelsController.Instance.IsShown();

        static bool Register()
        {
            var signIn = Object.FindObjectOfType<SignInEmailAndPasswordPanel>();
            if (signIn == null) return Fail("no sign-in panel");
            Click(Child(signIn.gameObject, "RegisterButton"));
            var register = Object.FindObjectOfType<RegisterUserPanel>();
            if (register == null) return Fail("no register panel");
            Type((TMP_InputField)Get(register, "_emailField"), Email);
            Type((TMP_InputField)Get(register, "_passwordField"), Password);
            Click(((Toggle)Get(register, "_termsToggle")).gameObject);
            Click(((Button)Get(register, "_submitButton")).gameObject);
            Console.WriteLine($"[host] registered {Email}");
            return Player.Until(() => Object.FindObjectOfType<SelectUsernamePanel>() != null, 30f) || Fail("no username panel");
        }

        static bool ChooseUsername()
        {
            var panel = Object.FindObjectOfType<SelectUsernamePanel>();
            Type((TMP_InputField)Get(panel, "_usernameInputField"), Username);
            var submit = (Button)Get(panel, "_submitButton");
            // The panel checks the name's availability after a pause in typing.
            if (!Player.Until(() => submit.interactable, 30f)) return Fail("the username was not accepted");
            Click(submit.gameObject);
            Console.WriteLine($"[host] username {Username}");
            return true;
        }

        internal static void ShowProfile()
        {
            Player.Wait(0.5f);
            UserData user = PlayerDB.userData;
            var header = Object.FindObjectOfType<HeaderProfileDisplay>();
            Console.WriteLine($"[host] signed in: {user?.username}, level {user?.level}, xp {user?.xp}" +
                              $" (header shows level {((TMP_Text)Get(header, "_playerLevelText")).text})");
        }

        // ---------- main menu ----------

        /// <summary>Closes the popups the main menu shows on its own (tutorials, notices) until none or the paywall is on
        /// top; one that can't be skipped is clicked through.</summary>
        internal static void DismissPopups()
        {
            for (int i = 0; i < 50 && PopupsManager.instance.currentPopup is PopupParent popUp && !(popUp is PaywallPopup); i++)
            {
                Console.WriteLine($"[host] popup {popUp.name} closed");
                if (popUp.PopUpPriority.Skippable) PopupsManager.instance.Close();
                else Press(KeyCode.Mouse0);
                Player.Wait(0.2f);
            }
        }

        internal static TrainingCard[] Cards() => Object.FindObjectsOfType<TrainingCard>().Where(c => c.gameObject.activeInHierarchy).ToArray();

        internal static void Select(TrainingCard card) => Click(((Button)Get(card.GetComponentInChildren<BaseCard>(), "_cardButton")).gameObject);

        static GameObject PlayButton() => ((Button)Get(Object.FindObjectOfType<TrainingDetailPanel>(), "_playButton")).gameObject;

        // ---------- the trainings' scripted players ----------

        /// <summary>One frame of input for the training being played.</summary>
        internal static void Play(TrainingKey key)
        {
            switch (EasingUtil.GetBaseTrainingKey(key))
            {
                case TrainingKey.AIM_WARM_UP:
                    // Point at the oldest target and press the key it shows.
                    AimWarmUpTarget target = Object.FindObjectsOfType<AimWarmUpTarget>().FirstOrDefault(t => !t.clicked);
                    if (target != null) PointAndPress(target.transform.position, (KeyAction)Get(target, "_interactKeyAction"));
                    break;
                case TrainingKey.WU0:
                    // When the oldest falling sphere (the only one the manager checks) is inside the catch zone, press the
                    // key it shows. The spawner stretches the zone's height to the level's line distance.
                    var keyRain = Object.FindObjectOfType<KeyRainManager>();
                    var spheres = (System.Collections.Generic.List<BaseTarget>)Get(keyRain, "targetsAlive");
                    Transform zone = keyRain.collectionSpace;
                    if (spheres.Count > 0 && spheres[0] is SphereQuad sphere &&
                        sphere.transform.position.y >= zone.position.y && sphere.transform.position.y <= zone.position.y + zone.localScale.y)
                        Press(InputManager.GetKeyCastByAction(sphere.keyAction).firstKeyBind.mainKey);
                    break;
                case TrainingKey.SHOOTVIVAL_V2:
                    Brain.Play();
                    break;
                case TrainingKey.AIM_SIMULATOR: Warmups.PlayAimSimulator(); break;
                case TrainingKey.VISUAL_PRECISION: Warmups.PlayVisualPrecision(); break;
                case TrainingKey.AIM_BOOSTER: Warmups.PlayAimBooster(); break;
                case TrainingKey.DODGE_WARMUP: Warmups.PlayDodgeWarmUp(); break;
                case TrainingKey.SMITE_WARMUP: Warmups.PlaySmiteWarmUp(); break;
                case TrainingKey.SPACING_WARMUP: Warmups.PlaySpacingWarmUp(); break;
                case TrainingKey.FARMING: Warmups.PlayFarming(); break;
                case TrainingKey.KITTING_WARMUP: Warmups.PlayKitingWarmUp(); break;
                case TrainingKey.DEFENSIVE_KITING_SIMULATOR: Warmups.PlayDefensiveKiting(); break;
                case TrainingKey.FARMING_SIMULATOR: Warmups.PlayFarmingSimulator(); break;
                case TrainingKey.DODGE_WARM: Warmups.PlayDodgeCooldown(); break;
                case TrainingKey.KEY_REACTION: case TrainingKey.VISUAL_REACTION: case TrainingKey.AUDIO_REACTION: Reaction.PlayReactionTime(); break;
                case TrainingKey.COMPLEX_REACTION: Reaction.PlayComplexReaction(); break;
                case TrainingKey.SKILL_DODGE: AiMicrogame.PlayDodge(); break;
                case TrainingKey.SHOOT_DODGE: Microgames3.PlayShootDodge(); break;
                case TrainingKey.SKILLSHOOTER: ShootNearestEnemy(); break;
                case TrainingKey.LH: case TrainingKey.TH: Microgames2.PlayLastHit(); break;
                case TrainingKey.OFFENSIVE_KITTING: Smite.PlayOffensiveKiting(); break;
                case TrainingKey.SMITE_MICROGAME: case TrainingKey.SMITE_MICROGAME_PRO: Smite.PlaySmite(); break;
                case TrainingKey.AUTO_SPACING: Spacing.PlaySpacing(); break;
                case TrainingKey.SPACING_MICROGAME: SpacingMicrogame.PlaySpacingMicrogame(); break;
                case TrainingKey.SPACING_AIM: SpacingAim.PlaySpacingAim(); break;
                case TrainingKey.SPACING_TOP: SpacingAim.PlaySpacingTop(); break;
                case TrainingKey.PEELING_MICROGAME: Peeling.PlayPeeling(); break;
                case TrainingKey.LAINING_MICROGAME: Laning.PlayLaning(); break;
                case TrainingKey.KITING_0: Kiting.PlayKiting(); break;
                case TrainingKey.DEFENSIVE_KITING: Kiting.PlayDefensiveKiting(); break;
                case TrainingKey.KITING_DODGE: Kiting.PlayKitingDodge(); break;
                case TrainingKey.AIM_KITING: case TrainingKey.AIM_DODGE_KITTING: Kiting.PlayAimKiting(); break;
                case TrainingKey.OFFENSIVE_KITING_MICROGAME: Kiting.PlayChase(); break;
                case TrainingKey.DODGE_LAST_HIT: case TrainingKey.DODGE_TOWER_HIT: Spacing.PlayDodgeLastHit(); break;
                case TrainingKey.AIM_LAST_HIT: case TrainingKey.AIM_TOWER_HIT: case TrainingKey.AIM_DODGE_LASTHIT: case TrainingKey.AIM_DODGE_TOWERHIT: Spacing.PlayAimLastHit(); break;
            }
            Player.Frame();
        }

        /// <summary>Moves the game's cursor onto a world position (by mouse movement, as the game reads it) and presses the
        /// key bound to an action.</summary>
        internal static void PointAndPress(Vector3 world, KeyAction action)
        {
            Point(world);
            Press(InputManager.GetKeyCastByAction(action).firstKeyBind.mainKey);
        }

        /// <summary>Runs a MOBA player's clicks with the camera held on the champion (its snap key held a frame before), so
        /// the points near it are on the screen.</summary>
        internal static void WithCameraHeld(Action clicks)
        {
            KeyCode snap = InputManager.GetKeyCastByAction(KeyAction.evtCameraSnap).firstKeyBind.mainKey;
            FrameLoop.KeyDown(snap);
            Player.Frame();
            clicks();
            FrameLoop.KeyUp(snap);
        }

        /// <summary>A step of 3 across a line (from a caster to the champion), to one side or the other at random: a dodge.</summary>
        internal static Vector3 Aside(Vector3 line) => Vector3.Cross(Vector3.up, line.normalized) * (UnityEngine.Random.value < 0.5f ? 3f : -3f);

        /// <summary>Moves the game's cursor onto a world position by one frame's mouse movement.</summary>
        internal static void Point(Vector3 world)
        {
            Vector2 screen = Camera.main.WorldToScreenPoint(world);
            // The game's cursor moves by the raw mouse axes times its sensitivity.
            Vector2 delta = (screen - CursorController.instance.position) / (float)Get(CursorController.instance, "mouseSpeedMultiplier");
            FrameLoop.SetAxis("Mouse X", delta.x);
            FrameLoop.SetAxis("Mouse Y", delta.y);
            Player.Frame();
            FrameLoop.SetAxis("Mouse X", 0f);
            FrameLoop.SetAxis("Mouse Y", 0f);
        }

        /// <summary>The live enemy nearest to the player's champion (null when there is none).</summary>
        internal static Actor NearestEnemy()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            return MobaTrainingParent.enemies?.Where(a => a && a.GetState() != ActorStates.Dead)
                .OrderBy(a => Vector3.Distance(a.transform.position, champion.transform.position)).FirstOrDefault();
        }

        /// <summary>Casts the champion's Q at the nearest live enemy, or its W (the aim drills' other aim ability) while the Q
        /// is on cooldown.</summary>
        internal static void ShootNearestEnemy()
        {
            Actor enemy = NearestEnemy();
            CastingSlot q = Attacks.Slot<EzrealQ>(), w = MobaTrainingParent.GetChampionPlayer().SpellCasterManager.castingSlots[1];
            if (enemy != null)
                Attacks.Cast(enemy.transform.position, q.BaseCasteable.IsOnCooldown && w?.BaseCasteable is AbilitySkillshot ability && !ability.IsOnCooldown ? w : q);
        }

        // ---------- input ----------

        internal static void Click(GameObject target)
        {
            Console.WriteLine($"[host] click {target.name}");
            HostPointer.Click(target);
            Player.Frame();
        }

        internal static void Type(TMP_InputField field, string text)
        {
            field.text = text;
            Player.Frame();
        }

        internal static void Press(KeyCode key)
        {
            FrameLoop.KeyDown(key);
            Player.Frame();
            FrameLoop.KeyUp(key);
            Player.Frame();
        }

        // ---------- helpers ----------

        internal static bool Active(string scene) => Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == scene);

        internal static GameObject Child(GameObject parent, string name) => parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

        internal static void Step(string text) => Console.WriteLine($"\n[host] ===== {text}");

        internal static bool Fail(string why)
        {
            Console.WriteLine($"[host] FAILED: {why}");
            return false;
        }
    }
}
