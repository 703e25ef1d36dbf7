// Part of the host example (the Unity player's part): a builder for each scene the game loads, standing in for the
// scene files. Each makes the scene's root objects with the game's own components and sets the serialized fields that
// the scene file sets (references between objects, the buttons' persistent listeners); HostAssets.Fill gives the rest
// blank placeholders. The prefabs that the scenes name are made the same way.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Scenes
    {
        /// <summary>The scenes; after <see cref="DefinePrefabs"/> and the Resources, which the training scenes read.</summary>
        public static void Register()
        {
            FrameLoop.RegisterScene("StartupScene", () => Build(StartupScene));
            FrameLoop.RegisterScene("MainScene", () => Build(MainScene));
            FrameLoop.RegisterScene("LoadingTrainingScene", () => Build(LoadingTrainingScene));
            FrameLoop.RegisterScene("WarmupScene", () => Build(() => TrainingScene("WarmupScene")));
            FrameLoop.RegisterScene("MicrogameScene", () => Build(() => TrainingScene("MicrogameScene")));
            // A training definition may name a scene of its own (none of the shipped ones does).
            foreach (string scene in TrainingDatabase.GetAllTrainings().Select(d => d.SceneName).Where(n => !string.IsNullOrEmpty(n)).Distinct())
                if (scene != "WarmupScene" && scene != "MicrogameScene")
                    FrameLoop.RegisterScene(scene, () => Build(() => TrainingScene(scene)));
        }

        /// <summary>Makes a scene's objects, then gives their unset serialized fields placeholders.</summary>
        static void Build(Func<GameObject[]> build)
        {
            foreach (GameObject root in build()) Fill(root);
        }

        // ---------------- StartupScene ----------------

        static GameObject[] StartupScene()
        {
            // Made first, so it wakes first: it makes the managers (localisation, audio, screen) the panels use.
            var startup = Node<StartupManager>("StartupManager", null);
            GameObject canvas = Node("LoginCanvas", null, typeof(Canvas), typeof(CanvasGroup));
            var panels = canvas.AddComponent<LoginPanelsController>();
            Set(panels, "_loginCanvasGroup", canvas.GetComponent<CanvasGroup>());

            // Sign in with e-mail and password; its "create account" button opens the register panel.
            var signIn = Panel<SignInEmailAndPasswordPanel>("EmailPasswordPanel", canvas);
            Set(signIn, "_emailField", Input("Email", signIn));
            Set(signIn, "_passwordField", Input("Password", signIn));
            Set(signIn, "_submitButton", Node<Button>("SubmitButton", signIn.transform, typeof(Image)));
            Set(signIn, "_rememberMeToggle", Node<Toggle>("RememberMe", signIn.transform));
            OnClick(Node<Button>("RegisterButton", signIn.transform, typeof(Image)), panels.OnRegisterButton);
            Set(panels, "_emailPasswordPanel", signIn.gameObject);

            var register = Panel<RegisterUserPanel>("RegisterPanel", canvas);
            Set(register, "_emailField", Input("Email", register));
            Set(register, "_passwordField", Input("Password", register));
            Set(register, "_termsToggle", Node<Toggle>("TermsToggle", register.transform));
            Set(register, "_promotionToggle", Node<Toggle>("PromotionToggle", register.transform));
            var create = Node<Button>("SubmitButton", register.transform, typeof(Image));
            OnClick(create, register.OnCreateAccount);
            Set(register, "_submitButton", create);
            Set(panels, "_registerPanel", register.gameObject);

            var username = Panel<SelectUsernamePanel>("SelectUsernamePanel", canvas, typeof(CanvasGroup));
            Set(username, "_usernameInputField", Input("Username", username));
            Set(username, "_referralCodeInputField", Input("ReferralCode", username));
            var submit = Node<Button>("SubmitButton", username.transform, typeof(Image));
            OnClick(submit, username.OnSubmitUsername);
            Set(username, "_submitButton", submit);
            Set(panels, "_selectUsernamePanel", username.gameObject);

            Account.AddToLogin(panels, signIn, canvas);
            foreach (string field in new[] { "_launchAppPanel", "_connectionErrorPanel" })
            {
                GameObject panel = Node(field.TrimStart('_'), canvas.transform);
                panel.SetActive(false);
                Set(panels, field, panel);
            }

            Set(startup, "_loginPanelsController", panels);
            Set(startup, "cameraPrefab", Prefab("MainCamera"));
            Set(startup, "screenCanvasPrefab", Prefab("ScreenCanvas"));
            Set(startup, "audioPrefab", Prefab("Audio"));
            Set(startup, "eventSystemPrefab", Prefab("EventSystem"));
            Set(startup, "_softwareStatusPopUpHandler", Prefab("SoftwareStatusPopUpHandler"));
            Set(startup, "tooltipCanvasPrefab", Prefab("TooltipCanvas"));
            return new[] { startup.gameObject, canvas };
        }

        /// <summary>A login panel: inactive until the controller shows it.</summary>
        static T Panel<T>(string name, GameObject canvas, params Type[] more) where T : Component
        {
            T panel = Node<T>(name, canvas.transform, more);
            panel.gameObject.SetActive(false);
            return panel;
        }

        static TMP_InputField Input(string name, Component owner) => Node<TMP_InputField>(name, owner.transform, typeof(Image));

        // ---------------- MainScene ----------------

        static GameObject[] MainScene()
        {
            GameObject canvas = Node("MainCanvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(CanvasGroup));
            var main = canvas.AddComponent<MainManager>();
            main.background = Node<Image>("Background", canvas.transform);

            main.header = Frame.Header(canvas.transform);

            // The paywall that a premium-locked training's Play opens.
            var paywall = Node<GetPremiumPopUpGenerator>("GetPremiumPopUpGenerator", canvas.transform);
            Set(paywall, "_getPremiumPopUpPrefab", Prefab("GetPremiumPopUp"));

            main.bodyRect = Node("Body", canvas.transform).transform;
            main.footer = Frame.Footer(canvas.transform);

            // Indexed by MainManager.Bodies.
            main.bodiesPrefabs = Enum.GetNames(typeof(MainManager.Bodies)).Select(b => Prefab(b + "Body")).ToArray();
            // Indexed by MainManager.PopUps (Frame.cs and the sections' files define them).
            main.popupsPrefabs = Enum.GetNames(typeof(MainManager.PopUps)).Select(p => Prefab(p + "PopUp")).ToArray();
            // The avatars: six blank sprites (missing art), named by their id.
            main.spriteLibrary = ScriptableObject.CreateInstance<SpriteLibrarySO>();
            main.spriteLibrary.avatarSprites = ScriptableObject.CreateInstance<SpriteListSO>();
            Set(main.spriteLibrary.avatarSprites, "spriteList", Enumerable.Range(0, 6).Select(i => { Sprite s = BlankSprite(); s.name = "Avatar" + i; return s; }).ToArray());
            Home.AddToMainScene(canvas);
            Tools.AddToMainScene(main);
            Shop.AddToMainScene(canvas);
            Sections.AddToMainScene(main);
            Options.AddToMainScene(canvas);
            return new[] { canvas };
        }

        // ---------------- LoadingTrainingScene ----------------

        static GameObject[] LoadingTrainingScene()
        {
            GameObject canvas = Node("LoadingCanvas", null, typeof(Canvas), typeof(CanvasGroup));
            var loading = canvas.AddComponent<LoadingTrainingManager>();
            Set(loading, "_backgroundImage", Node<Image>("Background", canvas.transform));
            loading.backgroundEventTrigger = loading.transform.Find("Background").gameObject.AddComponent<EventTrigger>();
            loading.trainingSceneLoaderPrefab = Prefab("TrainingSceneLoader");
            loading.tipsSceneLoaderPrefab = Prefab("TipsSceneLoader");
            loading.iconSceneLoaderPrefab = Prefab("IconSceneLoader");
            return new[] { canvas };
        }

        // ---------------- the training scenes ----------------

        /// <summary>A training scene: its LoadManager spawns the training's manager (or brain) prefab from the training
        /// definitions; the HUD shows the scores.</summary>
        static GameObject[] TrainingScene(string name)
        {
            GameObject hud = Node("HUD", null, typeof(Canvas), name == "MicrogameScene" ? typeof(HUDController) : typeof(HUDWarmUp));
            // The red screen edge that mistakes flash.
            Node("ScreenEdge", hud.transform, typeof(Image), typeof(ScreenEdgeDamageFeedbackController));
            Controls.AddToTrainingHUD(hud);
            foreach (ScoreType score in Enum.GetValues(typeof(ScoreType)))
            {
                if (score == ScoreType.None) continue;
                var element = Node<HUDElement>(score.ToString(), hud.transform);
                element.scoreType = score;
                Set(element, "elementText", Node<TextMeshProUGUI>("Value", element.transform));
            }
            // The MOBA microgames' map, camera and HUD parts.
            GameObject[] moba = name == "MicrogameScene" ? Microgame.SceneObjects(hud) : new GameObject[0];
            // Made last, so the scene's objects exist when it spawns the training's manager.
            var load = Node<LoadManager>("LoadManager", null);
            return new[] { hud }.Concat(moba).Append(load.gameObject).Concat(Tools.TrainingSceneObjects()).ToArray();
        }

        // ---------------- prefabs ----------------

        /// <summary>The prefabs that scenes and data files name; each is made when first asked for.</summary>
        public static void DefinePrefabs()
        {
            ComponentPrefab = Manager;
            Microgame.DefinePrefabs();
            Microgames2.DefinePrefabs();
            Brain.DefinePrefabs();
            Warmups.DefinePrefabs();
            Reaction.DefinePrefabs();
            Levels.DefinePrefabs();
            DefinePrefab("MainCamera", () =>
            {
                GameObject camera = Node("MainCamera", null, typeof(Camera), typeof(DontDestroyOnLoad));
                camera.tag = "MainCamera";
                return camera;
            });
            DefinePrefab("ScreenCanvas", () =>
            {
                GameObject canvas = Node("ScreenCanvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(ScreenManager), typeof(PopupsManager));
                // The popups opened by type: the prefab named after each PopUpsListSO.PopUpType ("PremiumPopUpType"...).
                var popUps = ScriptableObject.CreateInstance<PopUpsListSO>();
                Type element = typeof(PopUpsListSO).GetNestedType("PopUpListElement", System.Reflection.BindingFlags.NonPublic);
                var types = (PopUpsListSO.PopUpType[])Enum.GetValues(typeof(PopUpsListSO.PopUpType));
                Array list = Array.CreateInstance(element, types.Length);
                for (int i = 0; i < types.Length; i++)
                {
                    object entry = Activator.CreateInstance(element, true);
                    Set(entry, "popUpType", types[i]);
                    Set(entry, "popUpPrefab", Prefab(types[i] + "PopUpType"));
                    list.SetValue(entry, i);
                }
                Set(popUps, "_popUpList", list);
                Set(canvas.GetComponent<PopupsManager>(), "_popUpsListSo", popUps);
                // A click on the background closes the popup on top (while PopupsManager lets it).
                OnClick(Node<Button>("PopUpBackground", canvas.transform, typeof(Image)), canvas.GetComponent<PopupsManager>().Close);
                var cursor = Node<CursorController>("Cursor", canvas.transform, typeof(Image));
                Set(cursor, "_image", cursor.GetComponent<Image>());
                Set(cursor, "_outline", Node<Image>("Outline", cursor.transform));
                // One sprite for each CursorSprite after Windows (missing art: blank sprites).
                Set(cursor, "_sprites", Enumerable.Range(0, 4).Select(_ => BlankSprite()).ToArray());
                Set(cursor, "_outlineSprites", Enumerable.Range(0, 4).Select(_ => BlankSprite()).ToArray());
                Set(cursor, "_cursorColors", Controls.CursorColors);
                return canvas;
            });
            DefinePrefab("Audio", () =>
            {
                GameObject audio = Node("Audio", null, typeof(AudioManager), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
                var manager = audio.GetComponent<AudioManager>();
                // Missing art: blank clips, three of music (menu, warm-up, microgame) and the effects the game plays by
                // index (0 hit, 1 miss, up to 13).
                manager.musicClips = Enumerable.Range(0, 3).Select(i => AudioClip.Create("Music" + i, 1, 1, 44100, false)).ToArray();
                manager.effectClips = Enumerable.Range(0, 14).Select(i => AudioClip.Create("Effect" + i, 1, 1, 44100, false)).ToArray();
                return audio;
            });
            DefinePrefab("EventSystem", () => Node("EventSystem", null, typeof(EventSystem), typeof(MyBaseInput), typeof(DontDestroyOnLoad)));
            DefinePrefab("TooltipCanvas", () =>
            {
                GameObject canvas = Node("TooltipCanvas", null, typeof(Canvas), typeof(DontDestroyOnLoad));
                Node("Tooltip", canvas.transform, typeof(CanvasGroup), typeof(ContentSizeFitter), typeof(Tooltip));
                return canvas;
            });
            DefinePrefab("SoftwareStatusPopUpHandler", () => Node("SoftwareStatusPopUpHandler", null, typeof(SoftwareStatusPopUpHandler)));

            DefinePrefab("MainBody", () => Node("MainBody", null, typeof(MainBodyManager)));
            DefinePrefab("TrainingBody", TrainingBody);
            // The other bodies: Frame.cs (statistics), Tools.cs (video guides), Sections.cs (tests, coaching).
            DefinePrefab("GetPremiumPopUp", () => Node("GetPremiumPopUp", null, typeof(GetPremiumPopUp)));
            foreach (string popUp in Enum.GetNames(typeof(MainManager.PopUps)))
                DefinePrefab(popUp + "PopUp", () => Node(popUp + "PopUp", null));
            foreach (string popUp in Enum.GetNames(typeof(PopUpsListSO.PopUpType)))
                DefinePrefab(popUp + "PopUpType", () => Node(popUp + "PopUpType", null, typeof(PopupParent))); // TODO: each type's popup.

            DefinePrefab("TrainingCard", () =>
            {
                GameObject card = Node("TrainingCard", null, typeof(TrainingCard));
                var baseCard = Node<BaseCard>("BaseCard", card.transform);
                baseCard.trainingText = Node<TextMeshProUGUI>("Title", baseCard.transform);
                baseCard.image = Node<Image>("Image", baseCard.transform);
                Set(baseCard, "_cardButton", Node<Button>("CardButton", baseCard.transform, typeof(Image)));
                return card;
            });

            DefinePrefab("TrainingSceneLoader", () =>
            {
                var loader = Node<TrainingSceneLoader>("TrainingSceneLoader", null);
                loader.loadingBar = Node<LinealSlider>("LoadingBar", loader.transform);
                loader.continueTMP = Node<TextMeshProUGUI>("Continue", loader.transform);
                // The level text sits in a row that is hidden for trainings without levels.
                Set(loader, "_trainingLevelTMP", Node<TextMeshProUGUI>("Level", Node("LevelRow", loader.transform).transform));
                return loader.gameObject;
            });
            DefinePrefab("TipsSceneLoader", () => Node("TipsSceneLoader", null, typeof(TipsSceneLoader)));
            DefinePrefab("IconSceneLoader", () => Node("IconSceneLoader", null, typeof(IconSceneLoader)));

            DefinePrefab("ResultsCanvas", () =>
            {
                var results = Node<ResultsCanvas>("ResultsCanvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(CanvasGroup));
                results.exitButton = Node<Button>("ExitButton", results.transform, typeof(Image));
                results.retryButton = Node<Button>("RetryButton", results.transform, typeof(Image));
                results.nextTrainingButton = Node<Button>("NextTrainingButton", results.transform, typeof(Image));
                results.trainingResultsDisplayer = Node<TrainingResultsDisplayer>("Results", results.transform);
                // One row of the statistics list.
                results.trainingResultsDisplayer.resultStatisticsDisplayer = Node<ResultStatisticsDisplayer>("Statistics", results.trainingResultsDisplayer.transform);
                results.trainingResultsDisplayer.resultStatisticsDisplayer.statisticsElementTemplate = Prefab("StatisticRow");
                Rankings.AddToResults(results.trainingResultsDisplayer);
                Tools.AddToResults(results);
                Levels.AddToResults(results);
                return results.gameObject;
            });

            // The trainings' managers: the prefab named in the training definitions, with its results screen.
            DefinePrefab("AimWarmUpManager", () =>
            {
                GameObject root = Manager(typeof(AimWarmUpManager));
                var spawner = Node<BasicSpawner>("Spawner", root.transform, typeof(SpawnCircleArea));
                spawner.GetComponent<SpawnCircleArea>().circleradius = 3f;
                Set(spawner, "_prefab", Prefab("AimWarmUpTarget"));
                Set(root.GetComponent<AimWarmUpManager>(), "_basicSpawner", spawner);
                Set(root.GetComponent<AimWarmUpManager>(), "_mouseHit", Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>());
                return root;
            });
            DefinePrefab("AimWarmUpTarget", () =>
            {
                var target = Node<AimWarmUpTarget>("AimWarmUpTarget", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                target.GetComponent<CircleCollider2D>().radius = 0.5f;
                Set(target, "_canvasGroup", Node<CanvasGroup>("Canvas", target.transform));
                Set(target, "_background", Node<Image>("Background", target.transform));
                Set(target, "_text", Node<TextMeshProUGUI>("Key", target.transform));
                return target.gameObject;
            });
            DefinePrefab("MousePrecisionHit", () => Node("MousePrecisionHit", null, typeof(SpriteRenderer), typeof(MousePrecisionHit)));
            DefinePrefab("StatisticRow", () => Node("StatisticRow", null, typeof(ItemResultStatistic)));
            DefinePrefab("KeyRainManager", () =>
            {
                GameObject root = Manager(typeof(KeyRainManager));
                var manager = root.GetComponent<KeyRainManager>();
                // The catch zone near the bottom of the screen; the spawner finds it by name and stretches it.
                manager.collectionSpace = Node("CollectionSpace", root.transform, typeof(BoxCollider), typeof(CollectionSpace)).transform;
                manager.collectionSpace.GetComponent<BoxCollider>().isTrigger = true;
                manager.collectionSpace.position = new Vector3(0f, -3.5f, 0f);
                manager._spawner = Node<KeyCoordinationSpawner>("Spawner", root.transform);
                Set(manager._spawner, "_sphereQuadPrefab", Prefab("SphereQuad"));
                Set(manager._spawner, "_groupActions", LoadScriptableObject(typeof(KeyRainKeyActionGroupsSO), KeyRainGroups));
                Controls.AddHitFeedback(root);
                return root;
            });
            DefinePrefab("SphereQuad", () =>
            {
                var sphere = Node<SphereQuad>("SphereQuad", null, typeof(Rigidbody), typeof(SphereCollider));
                foreach (string image in new[] { "_background", "_frame", "_glow" })
                    Set(sphere, image, Node<Image>(image.TrimStart('_'), sphere.transform));
                Set(sphere, "_canvasGroup", Node<CanvasGroup>("Canvas", sphere.transform));
                Set(sphere, "_text", Node<TextMeshProUGUI>("Key", sphere.transform));
                return sphere.gameObject;
            });
            // The other managers' prefabs: Warmups.cs, Reaction.cs, Microgame.cs, Microgames2.cs, Microgames3.cs,
            // AiMicrogame.cs, Brain.cs.
            Frame.DefinePrefabs();
            Rankings.DefinePrefabs();
            Home.DefinePrefabs();
            Tools.DefinePrefabs();
            Shop.DefinePrefabs();
        }

        static GameObject TrainingBody()
        {
            GameObject body = Node("TrainingBody", null, typeof(TrainingBodyManager), typeof(TrainingCardFactory), typeof(FavouritesHandler));
            var factory = body.GetComponent<TrainingCardFactory>();
            Set(factory, "_cardPrefab", Prefab("TrainingCard").GetComponent<TrainingCard>());
            Set(factory, "_trainingCardHolder", (RectTransform)Node("Cards", body.transform).transform);
            Set(factory, "_trainingCardsList", CardsList());
            Set(factory, "_favouritesHandler", body.GetComponent<FavouritesHandler>());
            Set(body.GetComponent<FavouritesHandler>(), "_cardsFactory", factory);
            var detail = Node<TrainingDetailPanel>("DetailPanel", body.transform);
            Set(detail, "_playButton", Node<Button>("PlayButton", detail.transform, typeof(Image)));
            Set(detail, "_playButtonImage", detail.transform.Find("PlayButton").GetComponent<Image>());
            Options.AddToDetailPanel(detail);
            return body;
        }

        /// <summary>The cards the training section shows: one for each training definition, with its survival card when
        /// it has a survival mode.</summary>
        static TrainingCardsListSO CardsList()
        {
            var list = ScriptableObject.CreateInstance<TrainingCardsListSO>();
#pragma warning disable CS0618 // the card list the factory reads
            list.KeyToCardList = TrainingDatabase.GetAllTrainings()
                .Select(d => new TrainingCardInfo { TrainingKey = d.GetTrainingKey(), ShowSurvival = d.HasMode(TaskModes.SURVIVAL) })
                .ToArray();
#pragma warning restore CS0618
            return list;
        }

        /// <summary>The key rain's action groups asset: which actions each group of keys holds.</summary>
        const string KeyRainGroups = @"{ ""_keyRainActionGroups"": [
            { ""_keyRainActionGroup"": ""MainAbilitiesAndClick"", ""_keyAction"": [ ""evtPlayerMoveClick"", ""evtCastSpell1"", ""evtCastSpell2"", ""evtCastSpell3"" ] },
            { ""_keyRainActionGroup"": ""UltimateAbilitiesAndSpells"", ""_keyAction"": [ ""evtPlayerSelectClick"", ""evtCastSpell4"", ""evtCastAvatarSpell1"", ""evtCastAvatarSpell2"" ] },
            { ""_keyRainActionGroup"": ""CameraControl"", ""_keyAction"": [ ""evtCameraSnap"", ""evtSelectSelf"", ""evtSelectAlly1"", ""evtSelectAlly2"", ""evtSelectAlly3"", ""evtSelectAlly4"" ] },
            { ""_keyRainActionGroup"": ""Items"", ""_keyAction"": [ ""evtUseItem1"", ""evtUseItem2"", ""evtUseItem3"", ""evtUseVisionItem"" ] },
            { ""_keyRainActionGroup"": ""Others"", ""_keyAction"": [ ""evtPlayerStopPosition"", ""evtPlayerAttackMove"", ""evtHoldShowScoreBoard"" ] } ] }";

        static Sprite BlankSprite() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        /// <summary>A training's manager prefab: the manager, and the handle that opens the results screen.</summary>
        static GameObject Manager(Type manager)
        {
            GameObject root = Node(manager.Name, null, manager, typeof(DisplayResultsTrainingHandle));
            Set(root.GetComponent<DisplayResultsTrainingHandle>(), "_resultsCanvasPrefab", Prefab("ResultsCanvas"));
            return root;
        }
    }
}
