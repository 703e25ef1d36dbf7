// Part of the host example: the main menu's frame as the game's scene and prefab files make it: the header (its body
// toggles and buttons wired to LobbyHeaderController), the footer (MainFooter's settings, volume, premium and tutorial
// buttons), the Exit popup and the generic popups the game opens by type (Modal, Toast, GeneralInfo); then the sections
// behind the header and footer (statistics, profile, settings, language, exit) and their scripted visits.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Frame
    {
        // ---------------- the frame ----------------

        /// <summary>The header: one toggle per MainManager.Bodies (bodyToggles is indexed by it), the profile button and the
        /// monthly-competition / refer-a-friend links.</summary>
        public static GameObject Header(Transform canvas)
        {
            GameObject header = Node("Header", canvas);
            var lobby = header.AddComponent<LobbyHeaderController>();
            var profile = header.AddComponent<HeaderProfileDisplay>();
            Set(profile, "_playerLevelText", Node<TextMeshProUGUI>("PlayerLevel", header.transform));
            var bodies = new (string name, string open)[]
            {
                ("HomeButton", nameof(lobby.OpenHomeBody)), ("TrainingsButton", nameof(lobby.OpenTrainingBody)), ("TestsButton", nameof(lobby.OpenTestsBody)),
                ("StatisticsButton", nameof(lobby.OpenStatisticsBody)), ("VideoguidesButton", nameof(lobby.OpenVideoguidesBody)),
                ("CoachingButton", nameof(lobby.OpenCoachingBody)),
            };
            // A toggle opens its body when it is switched on; the controller switches the others off silently.
            lobby.bodyToggles = bodies.Select(b => Toggle<MenuItemToggle>(b.name, header.transform, lobby, b.open, true)).ToArray();
            OnClick(Node<Button>("ProfileButton", header.transform, typeof(Image)), lobby.OpenProfilePopUp);
            OnClick(Node<Button>("MonthlyCompetitionButton", header.transform, typeof(Image)), lobby.OpenMonthlyCompetition);
            OnClick(Node<Button>("ProjectAllInButton", header.transform, typeof(Image)), lobby.OpenProjectAllIn);
            OnClick(Node<Button>("ReferAFriendButton", header.transform, typeof(Image)), lobby.OpenReferAFriendPopUp);
            return header;
        }

        /// <summary>The footer: version, volume on/off, settings, the premium button free players see, the tutorial button
        /// and the feedback links.</summary>
        public static MainFooter Footer(Transform canvas)
        {
            var footer = Node<MainFooter>("Footer", canvas, typeof(FreemiumItemsHandler));
            footer.versionTMP = Node<TextMeshProUGUI>("Version", footer.transform);
            // The "on" object is shown while the sound plays: clicking it mutes; the "off" object unmutes.
            var volumeOn = Node<Button>("VolumeOnButton", footer.transform, typeof(Image));
            OnClick(volumeOn, footer.SetVolumeOff);
            Set(footer, "_volumeOn", volumeOn.gameObject);
            var volumeOff = Node<Button>("VolumeOffButton", footer.transform, typeof(Image));
            OnClick(volumeOff, footer.SetVolumeOn);
            Set(footer, "_volumeOff", volumeOff.gameObject);
            OnClick(Node<Button>("SettingsButton", footer.transform, typeof(Image)), footer.OpenSettingsPopUp);
            var freemium = footer.GetComponent<FreemiumItemsHandler>();
            var premium = Node<Button>("PremiumButton", footer.transform, typeof(Image));
            OnClick(premium, freemium.OpenGetPremiumPopUp);
            Set(freemium, "_freemiumGameObjects", new[] { premium.gameObject });
            // The scene's TutorialManager (the home screen's part) replays the current screen's tutorial.
            OnClick(Node<Button>("TutorialButton", footer.transform, typeof(Image)),
                () => Object.FindObjectOfType<TutorialManager>()?.OnOpenCurrentScreenTutorial());
            OnClick(Node<Button>("BugReportButton", footer.transform, typeof(Image)), footer.OpenBugForms);
            OnClick(Node<Button>("FeedbackButton", footer.transform, typeof(Image)), footer.OpenFeedbackPopUp);
            OnClick(Node<Button>("DiscordButton", footer.transform, typeof(Image)), footer.OpenDiscordInvitation);
            return footer;
        }

        public static void DefinePrefabs()
        {
            // The Exit popup: MainManager.OpenExitPopUp hands its buttons Exit and Logout, in that order.
            DefinePrefab("ExitPopUp", () =>
            {
                var popUp = Node<PopupParent>("ExitPopUp", null);
                Set(popUp, "_buttons", new[] { "ExitButton", "LogoutButton" }.Select(n => Node<Button>(n, popUp.transform, typeof(Image))).ToArray());
                OnClick(Node<Button>("CloseButton", popUp.transform, typeof(Image)), popUp.OnClosePopUp);
                return popUp.gameObject;
            });
            // The generic popups the game opens by type: a text (and title) from localisation keys; the modal's and the
            // toast's buttons take the caller's actions (confirm, cancel; ok), the general info's button closes it.
            DefinePrefab("ModalPopUpType", () => Buildable("ModalPopUpType", false, "ConfirmButton", "CancelButton"));
            DefinePrefab("ToastPopUpPopUpType", () => Buildable("ToastPopUpPopUpType", false, "OkButton"));
            DefinePrefab("GeneralInfoPopUpType", () => Buildable("GeneralInfoPopUpType", true, "OkButton"));
            // Refer a friend: the header's button opens it by type, MainManager by its list.
            foreach (string name in new[] { "ReferAFriendPopUpType", "ReferAFriendPopUp" })
                DefinePrefab(name, () =>
                {
                    var popUp = Node<ReferAFriendPopUp>(name, null);
                    ButtonTo("ReferButton", popUp.transform, popUp.OnClickReferAFriend);
                    ButtonTo("CloseButton", popUp.transform, popUp.OnClosePopUp);
                    return popUp.gameObject;
                });
            // The settings' notifications panel (the companion's part overrides it).
            DefinePrefab("NotificationsPanel", () => Node("NotificationsPanel", null));

            DefinePrefab("StatisticsBody", StatisticsBody);
            DefinePrefab("PerformanceBar", PerformanceBar);
            DefinePrefab("SpiderBubble", () =>
            {
                var bubble = Node<BubbleController>("SpiderBubble", null);
                bubble.valueTMP = Node<TextMeshProUGUI>("Value", bubble.transform);
                return bubble.gameObject;
            });
            DefinePrefab("ProfilePopUp", ProfilePrefab);
            DefinePrefab("LeagueRankPopUp", LeagueRankPrefab);
            DefinePrefab("SettingsPopUp", SettingsPrefab);

            Flow.Visits["statistics"] = VisitStatistics;
            Flow.Visits["profile"] = VisitProfile;
            Flow.Visits["settings"] = VisitSettings;
            Flow.Visits["language"] = VisitLanguage;
            Flow.Visits["exit"] = VisitExit;
        }

        static GameObject Buildable(string name, bool closes, params string[] buttons)
        {
            var popUp = Node<BuildablePopUp>(name, null, typeof(CanvasGroup));
            Set(popUp, "_descriptionPanel", (RectTransform)Node("Description", popUp.transform).transform);
            Set(popUp, "_headerText", Localized("Header", popUp.transform));
            Set(popUp, "_bodyText", Localized("Body", popUp.transform));
            Button[] row = buttons.Select(n => Node<Button>(n, popUp.transform, typeof(Image))).ToArray();
            if (closes) foreach (Button b in row) OnClick(b, popUp.OnClosePopUp);
            Set(popUp, "_buttons", row);
            var toggle = Node<Toggle>("DoNotRemind", popUp.transform);
            toggle.gameObject.SetActive(false);
            Set(popUp, "_toggle", toggle);
            Set(popUp, "_toggleText", Localized("DoNotRemindText", toggle.transform));
            return popUp.gameObject;
        }

        static Button ButtonTo(string name, Transform parent, UnityEngine.Events.UnityAction call)
        {
            var button = Node<Button>(name, parent, typeof(Image));
            OnClick(button, call);
            return button;
        }

        static Slider Slider(string name, Transform parent, Object target = null, string method = null, float max = 100f)
        {
            var slider = Node<Slider>(name, parent, typeof(Image));
            slider.maxValue = max;
            slider.wholeNumbers = true;
            if (method != null) Persist(slider, target, method);
            return slider;
        }

        static Toggle Toggle(string name, Transform parent, Object target = null, string method = null, bool whenOn = false, Object argument = null, int? number = null) =>
            Toggle<Toggle>(name, parent, target, method, whenOn, argument, number);

        static T Toggle<T>(string name, Transform parent, Object target, string method, bool whenOn = false, Object argument = null, int? number = null) where T : Toggle
        {
            var toggle = Node<T>(name, parent, typeof(Image));
            if (method != null) Persist(toggle, target, method, argument, number, whenOn);
            return toggle;
        }

        static TMP_Dropdown Dropdown(string name, Transform parent, Object target, string method)
        {
            var dropdown = Node<TMP_Dropdown>(name, parent, typeof(Image));
            Persist(dropdown, target, method);
            return dropdown;
        }

        internal static LocalizedTMP Localized(string name, Transform parent, string key = "")
        {
            var text = Node(name, parent, typeof(TextMeshProUGUI), typeof(LocalizedTMP)).GetComponent<LocalizedTMP>();
            text.key = key;
            return text;
        }

        // ---------------- statistics ----------------

        /// <summary>The statistics body: the spider of the skills' evaluation and one performance bar per evaluated skill.</summary>
        static GameObject StatisticsBody()
        {
            var body = Node<StatisticsBodyManager>("StatisticsBody", null);
            body.skills = Enumerable.Range(0, (int)TrainingSkillV2._MAX).Select(i => (TrainingSkillV2)i).ToArray();
            var spider = body.resultsSpider = Node<ResultsSpider>("Spider", body.transform);
            ((RectTransform)spider.transform).sizeDelta = new Vector2(400f, 400f);
            spider.polygonGraphic = Node<PolygonLadderGraphic>("Ladder", spider.transform);
            spider.spider = Node<SpiderGraphic>("Graph", spider.transform);
            ((RectTransform)spider.spider.transform).sizeDelta = new Vector2(400f, 400f);
            spider.spider.bubblePrefab = Prefab("SpiderBubble");
            // The icon template sits where the first axis' icon goes; its child holds the icon.
            spider.iconTemplate = (RectTransform)Node("IconTemplate", spider.transform).transform;
            spider.iconTemplate.localPosition = new Vector3(0f, 220f, 0f);
            Node<Image>("Icon", Node("Frame", spider.iconTemplate).transform);
            var bars = Node<StatisticsBarsUIHandler>("Bars", body.transform);
            Set(bars, "_performanceSliderPrefab", Prefab("PerformanceBar").GetComponent<PerformanceSlider>());
            Set(bars, "_layoutTransform", Node<VerticalLayoutGroup>("Layout", bars.transform).transform);
            return body.gameObject;
        }

        static GameObject PerformanceBar()
        {
            var bar = Node<PerformanceSlider>("PerformanceBar", null);
            var small = Node<Slider>("Small", bar.transform);
            Set(bar, "_titleText", Node<TextMeshProUGUI>("Title", bar.transform));
            Set(bar, "_smallSlider", small);
            Set(bar, "_bigSlider", Node<Slider>("Big", bar.transform));
            Set(bar, "_firstPerformanceBackgroundImage", Node<Image>("First", bar.transform));
            Set(bar, "_variationText", Node<TextMeshProUGUI>("Variation", bar.transform));
            var value = Node("Value", bar.transform, typeof(TextMeshProUGUI), typeof(SliderValueTextTMP)).GetComponent<SliderValueTextTMP>();
            Set(value, "_sliderToListen", small);
            Set(bar, "_valueTextSliderListener", value);
            return bar.gameObject;
        }

        static bool VisitStatistics()
        {
            Flow.Click(Flow.Child(MainManager.instance.header, "StatisticsButton"));
            if (!Player.Until(() => Object.FindObjectOfType<StatisticsBodyManager>() != null, 5f)) return Flow.Fail("no statistics body");
            Player.Wait(1.5f); // the bars fill over a second
            var body = Object.FindObjectOfType<StatisticsBodyManager>();
            Say("statistics spider: " + string.Join(", ", body.GetComponentsInChildren<BubbleController>().Select((b, i) => $"{body.skills[i]} {b.valueTMP.text}")));
            Say("statistics bars: " + string.Join(", ", body.GetComponentsInChildren<PerformanceSlider>().Select(b =>
                $"{((TMP_Text)Get(b, "_titleText")).text} {((Slider)Get(b, "_smallSlider")).value:0}%")));
            Say($"statistics from the saved profile: level {PlayerDB.userData.level}, xp {PlayerDB.userData.xp}, " +
                $"evaluated before: {PlayerDB.userData.performance.HasBeenEvaluatedBefore()}");
            return true;
        }

        // ---------------- profile ----------------

        static GameObject ProfilePrefab()
        {
            var popUp = Node<ProfilePopUp>("ProfilePopUp", null);
            Transform t = popUp.transform;
            popUp.profileImage = Node<Image>("Avatar", t);
            popUp.username = Node<TextMeshProUGUI>("Username", t);
            popUp.ugLevel = Node<TextMeshProUGUI>("Level", t);
            popUp.emailInputField = Node<TMP_InputField>("Email", t, typeof(Image));
            popUp.favoriteLolTeamInput = Node<TMP_InputField>("FavoriteTeam", t, typeof(Image));
            popUp.lolRankIcon = Node<Image>("RankIcon", t);
            popUp.lolDivisionTMP = Node<TextMeshProUGUI>("Division", t);
            popUp.lolRankDivisionTMP = Node<TextMeshProUGUI>("RankDivision", t);
            popUp.lolRankSprites = ScriptableObject.CreateInstance<SpriteListSO>();
            Set(popUp.lolRankSprites, "spriteList", Enumerable.Range(0, 11).Select(_ => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray());
            Set(popUp, "_riotUsernameInputField", Node<TMP_InputField>("RiotUsername", t, typeof(Image)));
            Set(popUp, "_riotUsernameErrorText", Node<TextMeshProUGUI>("RiotError", t));
            Set(popUp, "_riotUsernameSuccessText", Node<TextMeshProUGUI>("RiotSuccess", t));
            // The rank picker: one toggle per rank after Unranked, in the enum's order.
            var picker = Node<RankPickerUI>("RankPicker", t, typeof(ToggleGroup));
            foreach (LeagueRank rank in Enum.GetValues(typeof(LeagueRank)).Cast<LeagueRank>().Where(r => r != LeagueRank.Unranked && (int)r <= (int)LeagueRank.Challenger))
            {
                var toggle = Node<Toggle>(rank.ToString(), picker.transform, typeof(Image), typeof(LeagueRankEnumClass));
                toggle.GetComponent<LeagueRankEnumClass>().leagueRank = rank;
                toggle.group = picker.GetComponent<ToggleGroup>();
                Persist(toggle, picker, nameof(RankPickerUI.OnToggledRank), toggle);
            }
            Set(picker, "_toggleGroup", picker.GetComponent<ToggleGroup>());
            Set(popUp, "_leagueRankPicker", picker);
            ButtonTo("LeagueRankButton", t, popUp.OnOpenLeagueRankConfiguration);
            ButtonTo("AvatarButton", t, popUp.OpenChangeProfileIcon);
            popUp.avatarPopUpPrefab = Prefab("SelectAvatar");
            ButtonTo("EditPasswordButton", t, popUp.OpenEditPassword);
            popUp.changePasswordPopUpPrefab = Prefab("ChangePasswordPopUp");
            ButtonTo("ValidateRiotButton", t, popUp.OnValidateRiotUsername);
            ButtonTo("SaveButton", t, popUp.SaveChanges);
            ButtonTo("CancelButton", t, popUp.OnCancel);
            // The subscription panel: the paid player's panel (manage) or the free player's (get premium).
            var subscription = Node<ProfileSubscriptionUI>("Subscription", t);
            GameObject subscribed = Node("SubscribedPanel", subscription.transform), unsubscribed = Node("UnsubscribedPanel", subscription.transform);
            var manage = ButtonTo("ManageButton", subscribed.transform, subscription.OnHandleSubsButton);
            Set(subscription, "_subscribedPanel", subscribed);
            Set(subscription, "_unsubscribedPanel", unsubscribed);
            Set(subscription, "_handleButtonText", Node("Text", manage.transform));
            Set(subscription, "_loadingCustomerPortalIcon", Node("Loading", manage.transform));
            ButtonTo("GetPremiumButton", unsubscribed.transform, subscription.OnOpenGetPremium);
            return popUp.gameObject;
        }

        /// <summary>The League rank popup that the profile opens (MainManager.PopUps.LeagueRank): a toggle per rank and per
        /// division.</summary>
        static GameObject LeagueRankPrefab()
        {
            var popUp = Node<LeagueRankPopUp>("LeagueRankPopUp", null);
            var ranks = Node<ToggleGroup>("Ranks", popUp.transform);
            popUp.rankList = Enum.GetValues(typeof(LeagueRank)).Cast<LeagueRank>().Where(r => (int)r <= (int)LeagueRank.Challenger).Select(rank =>
            {
                var item = Node<LeagueRankEnumClass>(rank.ToString(), ranks.transform, typeof(Image), typeof(Toggle));
                item.leagueRank = rank;
                var toggle = item.GetComponent<Toggle>();
                toggle.group = ranks;
                Persist(toggle, popUp, nameof(popUp.OnSetRank), item, whenOn: true);
                return item;
            }).ToArray();
            popUp.divisionToggleGroup = Node<ToggleGroup>("Divisions", popUp.transform);
            popUp.divisionToggles = Enumerable.Range(1, 4).Select(d =>
            {
                var toggle = Toggle("Division" + d, popUp.divisionToggleGroup.transform, popUp, nameof(popUp.OnSetDivision), true, number: d);
                toggle.group = popUp.divisionToggleGroup;
                return toggle;
            }).ToArray();
            ButtonTo("SaveButton", popUp.transform, popUp.OnSaveButton);
            ButtonTo("CloseButton", popUp.transform, popUp.OnClosePopUp);
            return popUp.gameObject;
        }

        static bool VisitProfile()
        {
            Flow.Click(Flow.Child(MainManager.instance.header, "ProfileButton"));
            if (!(PopupsManager.instance.currentPopup is ProfilePopUp profile)) return Flow.Fail("no profile popup");
            Player.Wait(0.5f);
            var picker = (RankPickerUI)Get(profile, "_leagueRankPicker");
            string PickedRank() => picker.GetComponentsInChildren<Toggle>().FirstOrDefault(x => x.isOn)?.name ?? "none";
            var subscription = profile.GetComponentInChildren<ProfileSubscriptionUI>();
            Say($"profile: username {profile.username.text}, level {profile.ugLevel.text}, e-mail {profile.emailInputField.text}, rank {PickedRank()}, League rank {profile.lolRankDivisionTMP.text}, " +
                $"subscription panel shown: {(((GameObject)Get(subscription, "_unsubscribedPanel")).activeSelf ? "unpaid (get premium)" : "paid (manage)")}");

            // The League rank and division, in the popup the profile opens.
            Flow.Click(Flow.Child(profile.gameObject, "LeagueRankButton"));
            if (!(PopupsManager.instance.currentPopup is LeagueRankPopUp rankPopUp)) return Flow.Fail("no League rank popup");
            Player.Frame();
            Flow.Click(Flow.Child(rankPopUp.gameObject, "Gold"));
            Flow.Click(Flow.Child(rankPopUp.gameObject, "Division2"));
            Flow.Click(Flow.Child(rankPopUp.gameObject, "SaveButton"));
            Player.Wait(0.5f);
            Say($"profile: League rank shown {profile.lolRankDivisionTMP.text}");

            // The rank the routines use, in the profile's own picker; Save keeps it.
            string next = PickedRank() == nameof(LeagueRank.Platinum) ? nameof(LeagueRank.Diamond) : nameof(LeagueRank.Platinum);
            Flow.Click(Flow.Child(picker.gameObject, next));
            Flow.Click(Flow.Child(profile.gameObject, "SaveButton"));
            Player.Wait(1f);
            var saved = Document("v3_Users/" + PlayerDB.PLAYER_KEY);
            Say($"profile saved: lolRank {saved["lolRank"]}, lolDivision {saved["lolDivision"]}, routine rank {Routine(saved)["rank"]}");
            return PopupsManager.instance.currentPopup == null || Flow.Fail("the profile stayed open");
        }

        // ---------------- settings, language ----------------

        /// <summary>The key actions the controls panel lists, each with its two bindings.</summary>
        static readonly KeyAction[] ControlsActions =
        {
            KeyAction.evtPlayerMoveClick, KeyAction.evtPlayerSelectClick, KeyAction.evtCastSpell1, KeyAction.evtCastSpell2, KeyAction.evtCastSpell3,
            KeyAction.evtCastSpell4, KeyAction.evtCastAvatarSpell1, KeyAction.evtCastAvatarSpell2, KeyAction.evtUseItem1, KeyAction.evtUseItem2,
            KeyAction.evtUseItem3, KeyAction.evtUseVisionItem, KeyAction.evtCameraSnap, KeyAction.evtSelectSelf, KeyAction.evtPlayerStopPosition,
            KeyAction.evtPlayerAttackMove, KeyAction.evtSysMenu, KeyAction.evtUseItem7,
        };

        static GameObject SettingsPrefab()
        {
            var popUp = Node<SettingsPopUp>("SettingsPopUp", null);
            Transform t = popUp.transform;
            GameObject Panel(string name)
            {
                GameObject panel = Node(name, t);
                panel.SetActive(name == "ControlsPanel"); // the panel shown first
                return panel;
            }
            // The tabs, and the buttons every mode shows.
            var tabs = Node<ToggleGroup>("Tabs", t);
            Toggle Tab(string name, string open)
            {
                var tab = Toggle(name, tabs.transform, popUp, open, true);
                tab.group = tabs;
                return tab;
            }
            Tab("GeneralTab", nameof(popUp.OnSelectGeneral));
            popUp.controlsButton = Tab("ControlsTab", nameof(popUp.OnSelectControls));
            popUp.controlsButton.SetIsOnWithoutNotify(true);
            Tab("MouseTab", nameof(popUp.OnSelectMouse));
            Tab("SoundsTab", nameof(popUp.OnSelectSound));
            Tab("NotificationsTab", nameof(popUp.OnSelectNotifications));
            ButtonTo("SaveButton", t, popUp.OnSave);
            ButtonTo("CloseButton", t, popUp.Close);
            ButtonTo("DefaultButton", t, popUp.OnDefaultConfiguration);
            popUp.exitButton = Node<Button>("ExitButton", t, typeof(Image));
            popUp.inGameButtonsParent = Node("InGameButtons", Node("Buttons", t).transform);
            ButtonTo("RestartTrainingButton", popUp.inGameButtonsParent.transform, popUp.OnRestartTraining);
            ButtonTo("ExitTrainingButton", popUp.inGameButtonsParent.transform, popUp.OnExitGame);

            // General: language, screen mode, resolution, HUD and camera.
            Transform general = (popUp.generalPanel = Panel("GeneralPanel")).transform;
            popUp.languageDropdown = Dropdown("LanguageDropdown", general, popUp, nameof(popUp.ChangeLanguage));
            popUp.screenModeElementGameObject = Node("ScreenMode", general);
            popUp.screenModeDropdown = Dropdown("ScreenModeDropdown", popUp.screenModeElementGameObject.transform, popUp, nameof(popUp.ChangeWindowMode));
            popUp.resolutionDropdown = Dropdown("ResolutionDropdown", general, popUp, nameof(popUp.SetResolution));
            popUp.hudScaleSlider = Slider("HudScaleSlider", general, popUp, nameof(popUp.SetHUDSizeValue));
            popUp.cameraMouseSpeedSlider = Slider("CameraMouseSpeedSlider", general);
            popUp.cameraKeyboardSpeedSlider = Slider("CameraKeyboardSpeedSlider", general);

            // Controls: the key map (an item per action and binding), the movement toggles, the input file importer.
            Transform controls = (popUp.controlsPanel = Panel("ControlsPanel")).transform;
            popUp.controlsContent = (RectTransform)Node("Content", controls).transform;
            var keys = popUp.keyBindChangerManager = Node<KeyBindChanger>("KeyBinds", popUp.controlsContent);
            foreach (KeyAction action in ControlsActions)
                for (int binding = 0; binding < 2; binding++)
                {
                    var item = Node<KeyItemController>($"{action}_{binding}", keys.transform, typeof(Image), typeof(Button));
                    item.keyActionId = action;
                    item.bindingIndex = binding;
                    item.keyBindTMP = Node<TextMeshProUGUI>("Key", item.transform);
                    item.keyActionBindingText = Localized("Action", item.transform);
                    // A cast key's quick-cast (smart cast) toggle, with its checkmark on the key.
                    if (binding == 0 && action >= KeyAction.evtCastSpell4 && action <= KeyAction.evtCastAvatarSpell1)
                    {
                        item.smartCastToggle = Toggle("SmartCast", item.transform, keys, nameof(keys.OnToggleSmartCastItem), argument: item);
                        item.checkmarkInKey = Node("Checkmark", item.transform);
                    }
                }
            keys.popUpKeyParent = Node("PressAKey", keys.transform);
            keys.popUpKeyParent.SetActive(false);
            keys.popUpKeyTMP = Node<TextMeshProUGUI>("Action", keys.popUpKeyParent.transform);
            ButtonTo("UnbindButton", keys.popUpKeyParent.transform, keys.UnbindKeys);
            popUp.attackMoveOnCursorToggle = Toggle("AttackMoveOnCursor", controls);
            popUp.attackMoveToLeftClickToggle = Toggle("AttackMoveToLeftClick", controls);
            popUp.automaticAttackToggle = Toggle("AutomaticAttack", controls);
            popUp.mouseButtonDragScrollToggle = Toggle("MouseButtonDragScroll", controls);
            Controls.AddToControlsPanel(popUp, controls);
            var importer = Node<LoLInputImporter>("LoLInputImporter", controls);
            Set(importer, "keyBindChangerManager", keys);
            Set(importer, "importButton", Node<Button>("ImportButton", importer.transform, typeof(Image)));
            Set(importer, "infoButton", Node<Button>("InfoButton", importer.transform, typeof(Image)));

            // Mouse: cursor size, speed and colour.
            Transform mouse = (popUp.mousePanel = Panel("MousePanel")).transform;
            popUp.cursorScaleSlider = Slider("CursorScaleSlider", mouse, popUp, nameof(popUp.SetCursorSizeValue));
            popUp.cursorSpeedSlider = Slider("CursorSpeedSlider", mouse, max: 20f);
            popUp.mouseColorPreview = Node<Image>("ColorPreview", mouse);
            Controls.AddToMousePanel(popUp, mouse);

            // Sounds: music and effects volumes, their mutes and mute-all.
            Transform sounds = (popUp.soundsPanel = Panel("SoundsPanel")).transform;
            popUp.musicSlider = Slider("MusicSlider", sounds, popUp, nameof(popUp.SetMusicVolume));
            popUp.effectsSlider = Slider("EffectsSlider", sounds, popUp, nameof(popUp.SetFXVolume));
            popUp.musicMutedToggle = Toggle("MusicMuted", sounds, popUp, nameof(popUp.OnMusicToggle));
            popUp.effectsMutedToggle = Toggle("EffectsMuted", sounds, popUp, nameof(popUp.OnEffectsToggle));
            popUp.muteAllSoundsToggle = Toggle("MuteAll", sounds, popUp, nameof(popUp.OnMuteAllSounds));

            // Notifications: the companion's panel.
            popUp.notificationsPanel = Object.Instantiate(Prefab("NotificationsPanel"), t);
            popUp.notificationsPanel.name = "NotificationsPanel";
            popUp.notificationsPanel.SetActive(false);
            return popUp.gameObject;
        }

        internal static SettingsPopUp OpenSettings()
        {
            Flow.Click(Flow.Child(MainManager.instance.footer.gameObject, "SettingsButton"));
            Player.Frame();
            return PopupsManager.instance.currentPopup as SettingsPopUp;
        }

        static string Binding(SettingsPopUp settings, KeyAction action, int binding) =>
            Flow.Child(settings.gameObject, $"{action}_{binding}").GetComponent<KeyItemController>().keyBindTMP.text;

        static void ShowSettings(SettingsPopUp s, string when) =>
            Say($"settings {when}: screen mode {Shown(s.screenModeDropdown)}, resolution {Shown(s.resolutionDropdown)}, HUD {s.hudScaleSlider.value}, " +
                $"camera {s.cameraMouseSpeedSlider.value}, cursor speed {s.cursorSpeedSlider.value}, music {s.musicSlider.value} (muted {s.musicMutedToggle.isOn}), " +
                $"effects {s.effectsSlider.value} (muted {s.effectsMutedToggle.isOn}), spell 1 [{Binding(s, KeyAction.evtCastSpell1, 0)}] / [{Binding(s, KeyAction.evtCastSpell1, 1)}], " +
                $"spell 3 [{Binding(s, KeyAction.evtCastSpell3, 0)}]");

        static string Shown(TMP_Dropdown d) => d.value < d.options.Count ? $"'{d.options[d.value].text}'" : $"#{d.value} of {d.options.Count}";

        /// <summary>Picks a dropdown's option as the player does: opens it and clicks the option.</summary>
        internal static void Choose(TMP_Dropdown dropdown, int option)
        {
            Flow.Click(dropdown.gameObject);
            Console.WriteLine($"[host] choose {dropdown.name}: {dropdown.options[option].text}");
            dropdown.value = option;
            dropdown.Hide();
            Player.Frame();
        }

        internal static void Slide(Slider slider, float value)
        {
            Console.WriteLine($"[host] slide {slider.name} to {value}");
            slider.value = value;
            Player.Frame();
        }

        static bool VisitSettings()
        {
            SettingsPopUp settings = OpenSettings();
            if (settings == null) return Flow.Fail("no settings popup");
            ShowSettings(settings, "shown");

            // Controls first (the import's message hides the settings, which show their saved values again when it closes): spell 3
            // rebound by pressing a key, then the input file that the file browser answers.
            Flow.Click(Flow.Child(settings.gameObject, "ControlsTab"));
            Flow.Click(Flow.Child(settings.gameObject, $"{KeyAction.evtCastSpell3}_0"));
            Player.Frame();
            Flow.Press(KeyCode.K);
            Flow.Click(Flow.Child(settings.gameObject, "ImportButton"));
            Say("file browser answers: " + (SFB.StandaloneFileBrowser.Answer.Length > 0 ? SFB.StandaloneFileBrowser.Answer[0] : "nothing (cancelled)"));
            if (SFB.StandaloneFileBrowser.Answer.Length > 0)
            {
                if (!Player.Until(() => PopupsManager.instance.currentPopup is BuildablePopUp, 5f)) return Flow.Fail("the import showed no message");
                var toast = PopupsManager.instance.currentPopup;
                Say($"import message: {toast.transform.Find("Body").GetComponent<TMP_Text>().text}");
                Flow.Click(Flow.Child(toast.gameObject, "OkButton"));
                Player.Frame();
            }
            Flow.Click(Flow.Child(settings.gameObject, "GeneralTab"));
            Choose(settings.screenModeDropdown, (int)ScreenManager.WindowMode.Windowed);
            if (settings.resolutionDropdown.options.Count > 1) Choose(settings.resolutionDropdown, 1);
            Slide(settings.hudScaleSlider, 70f);
            Slide(settings.cameraMouseSpeedSlider, 65f);
            Flow.Click(Flow.Child(settings.gameObject, "MouseTab"));
            Slide(settings.cursorSpeedSlider, 14f);
            Flow.Click(Flow.Child(settings.gameObject, "SoundsTab"));
            Slide(settings.musicSlider, 55f);
            if (!settings.effectsMutedToggle.isOn) Flow.Click(settings.effectsMutedToggle.gameObject);

            ShowSettings(settings, "changed");
            Flow.Click(Flow.Child(settings.gameObject, "SaveButton"));
            Player.Wait(1f);

            var saved = new UserSettings();
            saved.Deserialize(Document("v3_Users/" + PlayerDB.PLAYER_KEY + "/Settings/Settings"));
            Say($"settings saved: document HUD {saved.hudScale}, camera {saved.cameraSensitivity}, cursor speed {saved.mouseSensitivity}, " +
                $"spell 1 {saved.keyMapping[(int)KeyAction.evtCastSpell1].firstKeyBind.mainKey}, spell 3 {saved.keyMapping[(int)KeyAction.evtCastSpell3].firstKeyBind.mainKey}; " +
                $"PlayerPrefs music {PlayerPrefs.GetFloat("volumeMusic")}, effects muted {PlayerPrefs.GetInt("effectsMuted")}, window mode {ScreenManager.instance.GetDefaultWindowMode()}");
            return PopupsManager.instance.currentPopup == null || Flow.Fail("the settings stayed open");
        }

        static bool VisitLanguage()
        {
            Say($"language at start: {LocalizationManager.instance.GetCurrentLanguageLocalizationSufix()} (profile: '{PlayerDB.userData.language}')");
            SettingsPopUp settings = OpenSettings();
            if (settings == null) return Flow.Fail("no settings popup");
            Flow.Click(Flow.Child(settings.gameObject, "GeneralTab"));
            string Options() => $"languages [{string.Join(", ", settings.languageDropdown.options.Select(o => o.text))}], " +
                                $"screen modes [{string.Join(", ", settings.screenModeDropdown.options.Select(o => o.text))}]";
            Say("settings show " + Options());
            var languages = LocalizationManager.instance.GetAvailableLanguages();
            string current = LocalizationManager.instance.GetCurrentLanguageLocalizationSufix();
            int other = languages.FindIndex(l => l != current);
            if (other < 0) return Flow.Fail("only one language");
            Choose(settings.languageDropdown, other);
            Say("settings show " + Options());
            Flow.Click(Flow.Child(settings.gameObject, "SaveButton"));
            Player.Wait(1f);
            Say($"language kept: PlayerPrefs {PlayerPrefs.GetString("languageSufix")}, profile {Document("v3_Users/" + PlayerDB.PLAYER_KEY)["language"]}");
            return true;
        }

        // ---------------- exit (analytics flush) ----------------

        static bool VisitExit()
        {
            SettingsPopUp settings = OpenSettings();
            if (settings == null) return Flow.Fail("no settings popup");
            Flow.Click(settings.exitButton.gameObject);
            PopupParent exit = PopupsManager.instance.currentPopup;
            if (exit == null || exit.name != "ExitPopUp") return Flow.Fail("no exit popup");
            Say("exit popup: " + string.Join(", ", ((Button[])Get(exit, "_buttons")).Select(b => b.name)));
            Flow.Click(Flow.Child(exit.gameObject, "ExitButton"));
            Say($"application quit: {Application.HasQuit}");
            return Application.HasQuit || Flow.Fail("the application did not quit");
        }

        static System.Collections.Generic.IDictionary<string, object> Routine(System.Collections.Generic.Dictionary<string, object> user) =>
            user.Values.OfType<System.Collections.Generic.IDictionary<string, object>>().FirstOrDefault(d => d.ContainsKey("rank")) ?? user;

        /// <summary>A document as the Firestore stand-in keeps it.</summary>
        internal static System.Collections.Generic.Dictionary<string, object> Document(string path)
        {
            var read = Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document(path).GetSnapshotAsync();
            Player.Until(() => read.IsCompleted, 10f);
            return read.Result.ToDictionary();
        }

        internal static void Say(string text) => Console.WriteLine("[host] " + text);
    }
}
