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
            var bodies = new (string name, UnityEngine.Events.UnityAction open)[]
            {
                ("HomeButton", lobby.OpenHomeBody), ("TrainingsButton", lobby.OpenTrainingBody), ("TestsButton", lobby.OpenTestsBody),
                ("StatisticsButton", lobby.OpenStatisticsBody), ("VideoguidesButton", lobby.OpenVideoguidesBody), ("CoachingButton", lobby.OpenCoachingBody),
            };
            lobby.bodyToggles = bodies.Select(b =>
            {
                var toggle = Node<MenuItemToggle>(b.name, header.transform, typeof(Image));
                // The toggle opens its body when it is switched on; the controller switches the others off silently.
                toggle.onValueChanged.AddListener(on => { if (on) b.open(); });
                return toggle;
            }).ToArray();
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
            // The generic popups the game opens by type: a text (and title) from localisation keys; the modal's buttons
            // take the caller's actions (confirm, cancel), the others' button closes them.
            DefinePrefab("ModalPopUpType", () => Buildable("ModalPopUpType", false, "ConfirmButton", "CancelButton"));
            DefinePrefab("ToastPopUpPopUpType", () => Buildable("ToastPopUpPopUpType", true, "OkButton"));
            DefinePrefab("GeneralInfoPopUpType", () => Buildable("GeneralInfoPopUpType", true, "OkButton"));
            // The settings' notifications panel (the companion's part overrides it).
            DefinePrefab("NotificationsPanel", () => Node("NotificationsPanel", null));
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

        internal static LocalizedTMP Localized(string name, Transform parent, string key = "")
        {
            var text = Node(name, parent, typeof(TextMeshProUGUI), typeof(LocalizedTMP)).GetComponent<LocalizedTMP>();
            text.key = key;
            return text;
        }
    }
}
