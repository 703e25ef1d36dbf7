// Part of the host example: the settings' movement mode (mouse or WASD, with how Flash aims in WASD) and cursor colour
// and the training HUD: the restart button with its confirmation and the retry held on a key (both training
// scenes), a brain training's settings side panel (Tab; in the brain prefab), the key rain's hit grades (WU0). Their
// scripted visits: controls, restart, tune.
using System;
using System.Collections.Generic;
using System.Linq;
using DradeRa.Modules;
using DradeRa.Runtime.UI;
using DradeRa.Runtime.UI.Controls;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Controls
    {
        public static void DefinePrefabs()
        {
            DefinePrefab("CursorColorButton", () => Node("CursorColorButton", null, typeof(Image), typeof(Button), typeof(CursorColorButton)));
            DefinePrefab("KeyHitFeedbackItem", () => Node("KeyHitFeedbackItem", null, typeof(TextMeshProUGUI), typeof(KeyHitFeedbackItem)));
            // The settings side panel's parts: a module's button (its name and the side colour that tells whether the module
            // is on), the controls by field type, a group header and the sections the modules' own controls open.
            DefinePrefab("UserSettingsModuleButton", () =>
            {
                var button = Node<Button>("UserSettingsModuleButton", null, typeof(Image));
                Node("Label", button.transform, typeof(TextMeshProUGUI));
                var side = Node<ModuleEnabledSideColor>("SideColor", button.transform, typeof(Image));
                Set(side, "targetImage", side.GetComponent<Image>());
                return button.gameObject;
            });
            DefinePrefab("UserSettingToggle", () =>
            {
                var control = Node<UserSettingToggleControl>("UserSettingToggle", null);
                Set(control, "labelText", Node<TextMeshProUGUI>("Label", control.transform));
                Set(control, "toggle", SliderToggle("Toggle", control.transform));
                return control.gameObject;
            });
            DefinePrefab("UserSettingSlider", () =>
            {
                var control = Node<UserSettingSliderControl>("UserSettingSlider", null);
                Set(control, "labelText", Node<TextMeshProUGUI>("Label", control.transform));
                Set(control, "slider", Node<Slider>("Slider", control.transform, typeof(Image)));
                Set(control, "valueInput", Node<TextMeshProUGUI>("Value", control.transform));
                return control.gameObject;
            });
            DefinePrefab("UserSettingDropdown", () =>
            {
                var control = Node<UserSettingDropdownControl>("UserSettingDropdown", null);
                Set(control, "labelText", Node<TextMeshProUGUI>("Label", control.transform));
                Set(control, "dropdown", Node<TMP_Dropdown>("Dropdown", control.transform, typeof(Image)));
                return control.gameObject;
            });
            DefinePrefab("UserSettingGroupHeader", () => Node("UserSettingGroupHeader", null, typeof(TextMeshProUGUI)));
            DefinePrefab("UserSettingFoldout", () => Node("UserSettingFoldout", null, typeof(UserSettingFoldout)));
            DefinePrefab("UserSettingGroup", () => Node("UserSettingGroup", null, typeof(UserSettingGroup)));
            DefinePrefab("UserSettingToggleFoldout", () =>
            {
                var foldout = Node<UserSettingToggleFoldout>("UserSettingToggleFoldout", null);
                Set(foldout, "headerToggle", SliderToggle("HeaderToggle", foldout.transform));
                return foldout.gameObject;
            });
            // No restart popup of their own: the game's modal (Frame.cs) asks. The settings panel reads no asset catalog; the
            // reset button hides itself in a custom setup.
            LeftEmpty.UnionWith(new[] { "ResetButton._restartPopupPrefab", "UserCustomSettingsHUD._restartPopupPrefab", "UserCustomSettingsHUD.catalog", "HideIfCustom.target" });
            Flow.Visits["controls"] = VisitControls;
            Flow.Visits["restart"] = VisitRestart;
            Flow.Visits["tune"] = VisitTune;
        }

        static SliderToggle SliderToggle(string name, Transform parent)
        {
            var toggle = Node<SliderToggle>(name, parent, typeof(Slider));
            toggle.GetComponent<Slider>().maxValue = 1f;
            Set(toggle, "clickToToggle", true);
            Set(toggle, "OnToggleStateChanged", new UnityEvent<bool>());
            return toggle;
        }

        static CursorColorSO _cursorColors;

        /// <summary>The cursor colours asset, which the cursor and the settings' colour buttons share; the default colour is
        /// the settings' default key, Black.</summary>
        public static CursorColorSO CursorColors => _cursorColors ??= (CursorColorSO)LoadScriptableObject(typeof(CursorColorSO), CursorColorsData);

        const string CursorColorsData = @"{ ""defaultCursorColor"": { ""colorKey"": ""Black"", ""color"": { ""r"": 0, ""g"": 0, ""b"": 0, ""a"": 1 } },
            ""_cursorList"": [
                { ""colorKey"": ""White"", ""color"": { ""r"": 1, ""g"": 1, ""b"": 1, ""a"": 1 } },
                { ""colorKey"": ""Red"", ""color"": { ""r"": 1, ""g"": 0, ""b"": 0, ""a"": 1 } },
                { ""colorKey"": ""Green"", ""color"": { ""r"": 0, ""g"": 1, ""b"": 0, ""a"": 1 } },
                { ""colorKey"": ""Blue"", ""color"": { ""r"": 0, ""g"": 0, ""b"": 1, ""a"": 1 } },
                { ""colorKey"": ""Yellow"", ""color"": { ""r"": 1, ""g"": 1, ""b"": 0, ""a"": 1 } } ] }";

        // ---------- the settings popup ----------

        /// <summary>The controls panel's movement mode buttons (mouse, WASD) and what only WASD shows: how Flash aims.</summary>
        public static void AddToControlsPanel(SettingsPopUp popUp, Transform controls)
        {
            foreach (KeybindModeButton.InputMode mode in Enum.GetValues(typeof(KeybindModeButton.InputMode)))
            {
                var button = Node<KeybindModeButton>(mode + "ModeButton", controls, typeof(Image), typeof(Button));
                button.targetMode = mode;
                Set(button, "selectedColor", Color.green);
            }
            GameObject wasd = Node("WASDOptions", controls);
            Node("FlashSettingsDropdown", wasd.transform, typeof(Image), typeof(TMP_Dropdown), typeof(FlashSettingsDropdown));
            wasd.SetActive(false);
            Set(popUp, "wasdExclusiveUIElements", new List<GameObject> { wasd });
        }

        /// <summary>The mouse panel's colour selector: a button per colour, and the preview.</summary>
        public static void AddToMousePanel(SettingsPopUp popUp, Transform mouse)
        {
            var selector = Node<CursorColorSelector>("CursorColorSelector", mouse);
            Set(selector, "_cursorColorSO", CursorColors);
            Set(selector, "_button", Prefab("CursorColorButton"));
            Set(selector, "_mouseImage", popUp.mouseColorPreview);
        }

        // ---------- the training HUD ----------

        /// <summary>The training scenes' HUD: the restart button and the retry held on its key, with its bars.</summary>
        public static void AddToTrainingHUD(GameObject hud)
        {
            Node("ResetButton", hud.transform, typeof(Image), typeof(Button), typeof(ResetButton));
            var retry = Node<RetryTraining>("RetryTraining", hud.transform);
            var bar = Node<CastingBar>("CastingBar", retry.transform);
            Set(bar, "castingSlider", Node<Slider>("Slider", bar.transform, typeof(Image)));
            var fader = Node<UIFader>("Fader", retry.transform, typeof(Image));
            fader.GetComponent<Image>().color = Color.clear;
            Set(fader, "uiElement", fader.GetComponent<Image>());
            Set(retry, "animatableComponents", new List<MonoBehaviour> { bar, fader });
        }

        /// <summary>The key rain's hit grades (Perfect, Good, Improvable), one label per hit.</summary>
        public static void AddHitFeedback(GameObject keyRain) =>
            Node<KeyHitFeedbackSpawner>("HitFeedback", keyRain.transform, typeof(Canvas)).textPrefab = Prefab("KeyHitFeedbackItem");

        /// <summary>A brain training's settings side panel: a button per module with values the player may edit, the
        /// module's controls, save (then the restart popup) and reset. The save state shows in a custom setup only, whose
        /// saves it tells of; a custom setup keeps its values (no reset).</summary>
        public static void AddSettingsHUD(GameObject brainManager)
        {
            var hud = Node<UserCustomSettingsHUD>("UserSettingsHUD", brainManager.transform, typeof(Canvas));
            Set(hud, "toggleButton", Node<Button>("ToggleButton", hud.transform, typeof(Image)));
            var side = (RectTransform)Node("SidePanel", hud.transform, typeof(Image), typeof(ContentSizeFitter)).transform;
            Set(hud, "sidePanelRect", side);
            Set(hud, "contentSizeFitter", side.GetComponent<ContentSizeFitter>());
            Set(hud, "moduleButtonContainer", Node("Modules", side).transform);
            Set(hud, "moduleButtonPrefab", Prefab("UserSettingsModuleButton").GetComponent<Button>());
            Set(hud, "saveButton", Node<Button>("SaveButton", side, typeof(Image)));
            Set(hud, "resetButton", Node<Button>("ResetButton", side, typeof(Image), typeof(HideIfCustom)));
            GameObject state = Node("SaveState", side);
            Set(hud, "saveDot", Node<Image>("SaveDot", state.transform));
            Set(hud, "statusLabel", Node<TextMeshProUGUI>("Status", state.transform));
            Set(side.gameObject.AddComponent<ManageCustomPanelState>(), "_customPanel", state);

            var panel = Node<UserSettingsPanel>("ModulePanel", hud.transform, typeof(CanvasGroup));
            Set(panel, "panelRect", (RectTransform)panel.transform);
            Set(panel, "panelTitle", Node<TextMeshProUGUI>("Title", panel.transform));
            Set(panel, "contentParent", Node("Content", panel.transform).transform);
            Set(panel, "togglePrefab", Prefab("UserSettingToggle").GetComponent<UserSettingToggleControl>());
            Set(panel, "sliderPrefab", Prefab("UserSettingSlider").GetComponent<UserSettingSliderControl>());
            Set(panel, "dropdownPrefab", Prefab("UserSettingDropdown").GetComponent<UserSettingDropdownControl>());
            Set(panel, "groupHeaderPrefab", Prefab("UserSettingGroupHeader").GetComponent<TMP_Text>());
            Set(panel, "sectionPrefabs", new[] { ("foldout", "UserSettingFoldout"), ("group", "UserSettingGroup"), ("togglefoldout", "UserSettingToggleFoldout") }
                .Select(s => new UserSettingsPanel.SectionEntry { key = s.Item1, prefab = Prefab(s.Item2) }).ToArray());
            Set(hud, "modulePanel", panel);
        }

        /// <summary>The grades the key rain's hit feedback showed, counted (at a WU0's end).</summary>
        internal static void ShowHitFeedback()
        {
            var spawner = Object.FindObjectOfType<KeyHitFeedbackSpawner>();
            if (spawner == null) return;
            List<string> grades = spawner.GetComponentsInChildren<KeyHitFeedbackItem>().Select(i => i.GetComponent<TMP_Text>().text).ToList();
            HUDElement hits = Object.FindObjectsOfType<HUDElement>().FirstOrDefault(e => e.scoreType == ScoreType.Hit);
            Frame.Say($"hit feedback shown: {grades.Count} grades ({string.Join(", ", grades.GroupBy(g => g).Select(g => $"{g.Key} {g.Count()}"))}) " +
                      $"for the HUD's {((TMP_Text)Get(hits, "elementText")).text} hits");
        }

        // ---------- visits ----------

        /// <summary>Settings: automatic attack and drag scroll saved on; WASD chosen with its mode button, Flash aimed by movement,
        /// the tab's defaults (turning those two off), the retry key bound to 7, the cursor coloured red; saved. Then a blue
        /// cursor cancelled keeps the red one.</summary>
        static bool VisitControls()
        {
            SettingsPopUp settings = Frame.OpenSettings();
            if (settings == null) return Flow.Fail("no settings popup");
            // The colour buttons are made when the mouse panel first shows.
            Flow.Click(Flow.Child(settings.gameObject, "MouseTab"));
            ShowControls(settings, "shown");
            Flow.Click(Flow.Child(settings.gameObject, "ControlsTab"));
            // Automatic attack and drag scroll turned on and saved; after the WASD choice the tab's defaults (which reset the keys too)
            // turn them off.
            Flow.Click(settings.automaticAttackToggle.gameObject);
            Flow.Click(settings.mouseButtonDragScrollToggle.gameObject);
            Flow.Click(Flow.Child(settings.gameObject, "SaveButton"));
            Player.Wait(1f);
            settings = Frame.OpenSettings();
            Flow.Click(Flow.Child(settings.gameObject, "ControlsTab"));
            if (!settings.IsDraftMovementModeWasd()) Flow.Click(Flow.Child(settings.gameObject, "WASDModeButton"));
            Player.Frame();
            var flash = settings.GetComponentInChildren<FlashSettingsDropdown>();
            if (flash == null) return Flow.Fail("WASD shows no Flash handling");
            Frame.Choose(flash.GetComponent<TMP_Dropdown>(), (int)FlashHandlingType.Movement);
            Flow.Click(Flow.Child(settings.gameObject, "DefaultButton"));
            Flow.Click(Flow.Child(settings.gameObject, $"{KeyAction.evtUseItem7}_0"));
            Player.Frame();
            Flow.Press(KeyCode.Alpha7);
            Flow.Click(Flow.Child(settings.gameObject, "MouseTab"));
            PickColor(settings, "Red");
            ShowControls(settings, "changed");
            Flow.Click(Flow.Child(settings.gameObject, "SaveButton"));
            Player.Wait(1f);
            var saved = new UserSettings();
            saved.Deserialize(Frame.Document("v3_Users/" + PlayerDB.PLAYER_KEY + "/Settings/Settings"));
            Frame.Say($"controls saved: WASD {saved.UseWASDMovement}, Flash handling {saved.flashHandlingWhenWASD}, cursor colour {saved.cursorColorKey}, " +
                      $"retry key {saved.keyMappingWASD[(int)KeyAction.evtUseItem7].firstKeyBind.mainKey}, automatic attack {saved.automaticAttack}, drag scroll {saved.mouseButtonDragScroll}");

            // A colour picked and cancelled: the popup's close puts the saved one back.
            settings = Frame.OpenSettings();
            Flow.Click(Flow.Child(settings.gameObject, "MouseTab"));
            PickColor(settings, "Blue");
            Flow.Click(Flow.Child(settings.gameObject, "CloseButton"));
            string kept = CursorController.instance.GetCursorColor().colorKey;
            Frame.Say($"closed without saving: cursor colour {kept}");
            return kept == "Red" || Flow.Fail("the cancelled colour stayed");
        }

        static void PickColor(SettingsPopUp settings, string key)
        {
            Flow.Click(settings.GetComponentsInChildren<CursorColorButton>().First(b => ((CursorColor)Get(b, "_cursorColor")).colorKey == key).gameObject);
            Frame.Say($"cursor colour {CursorController.instance.GetCursorColor().colorKey}, preview {ColorKey(settings.mouseColorPreview.color)}");
        }

        static string ColorKey(Color color) =>
            new[] { CursorColors.defaultCursorColor }.Concat(CursorColors._cursorList).FirstOrDefault(c => c.color == color)?.colorKey ?? color.ToString();

        static void ShowControls(SettingsPopUp s, string when)
        {
            var flash = s.GetComponentInChildren<FlashSettingsDropdown>(true);
            TMP_Dropdown shown = flash.transform.parent.gameObject.activeSelf ? flash.GetComponent<TMP_Dropdown>() : null;
            Frame.Say($"controls {when}: movement mode {(s.IsDraftMovementModeWasd() ? "WASD" : "Mouse")} (buttons " +
                      string.Join(", ", s.GetComponentsInChildren<KeybindModeButton>(true).Select(b => b.targetMode + (b.GetComponentInChildren<Button>(true).enabled ? "" : " selected"))) +
                      $"), Flash handling {(shown == null ? "hidden" : $"'{shown.options[shown.value].text}'")}, " +
                      $"retry key [{InputManager.GetKeyCastByAction(KeyAction.evtUseItem7).firstKeyBind.mainKey}], " +
                      $"cursor colours [{string.Join(", ", s.GetComponentsInChildren<CursorColorButton>(true).Select(b => ((CursorColor)Get(b, "_cursorColor")).colorKey))}], " +
                      $"cursor {CursorController.instance.GetCursorColor().colorKey} (preview {ColorKey(s.mouseColorPreview.color)})");
        }

        /// <summary>WU0 from the menu: the HUD's restart button cancelled (the training goes on), confirmed with "do not
        /// remind" (it restarts, and the next click restarts without asking); the retry key held briefly (the bars show and
        /// hide), then held to the end (it restarts); played to its results, with the hit grades.</summary>
        static bool VisitRestart()
        {
            if (!Tools.PlayTraining(TrainingKey.WU0, toResults: false)) return false;
            TrainingParent training = Object.FindObjectOfType<TrainingParent>();
            PlayFor(TrainingKey.WU0, 2f);
            // Asked until a confirmation ticks "do not show again" (kept in PlayerPrefs).
            if (PlayerPrefs.GetInt("DoNotRemindRestart") == 0)
            {
                Flow.Click(Object.FindObjectOfType<ResetButton>().gameObject);
                if (!(PopupsManager.instance.currentPopup is BuildablePopUp popUp)) return Flow.Fail("the restart button asked nothing");
                var remind = (Toggle)Get(popUp, "_toggle");
                Frame.Say($"restart popup: '{popUp.transform.Find("Body").GetComponent<TMP_Text>().text}', '{((LocalizedTMP)Get(popUp, "_toggleText")).GetComponent<TMP_Text>().text}' " +
                          $"shown {remind.gameObject.activeSelf}; training paused: time scale {Time.timeScale}");
                Flow.Click(Flow.Child(popUp.gameObject, "CancelButton"));
                PlayFor(TrainingKey.WU0, 1f);
                bool running = !Flow.Active("LoadingTrainingScene") && Object.FindObjectOfType<TrainingParent>() == training && Time.timeScale == 1f;
                Frame.Say($"restart cancelled: the training goes on {running} (same training, time scale {Time.timeScale})");
                if (!running) return Flow.Fail("the cancelled restart stopped the training");

                Flow.Click(Object.FindObjectOfType<ResetButton>().gameObject);
                popUp = (BuildablePopUp)PopupsManager.instance.currentPopup;
                Flow.Click(((Toggle)Get(popUp, "_toggle")).gameObject);
                Flow.Click(Flow.Child(popUp.gameObject, "ConfirmButton"));
                if (!Restarted("the button", null)) return false;
            }
            Flow.Click(Object.FindObjectOfType<ResetButton>().gameObject);
            if (!Restarted($"the button again, without asking (do not remind: {PlayerPrefs.GetInt("DoNotRemindRestart")})", null)) return false;

            KeyCode key = InputManager.GetKeyCastByAction(KeyAction.evtUseItem7).firstKeyBind.mainKey;
            if (key == KeyCode.None) return Flow.Fail("the retry key is unbound (settings' controls bind it: --visit controls)");
            var bar = Object.FindObjectOfType<CastingBar>();
            var fader = Object.FindObjectOfType<UIFader>();
            FrameLoop.KeyDown(key);
            PlayFor(TrainingKey.WU0, 0.75f);
            Frame.Say($"holding [{key}]: casting bar {((Slider)Get(bar, "castingSlider")).value:0.00} shown {bar.IsVisible()}, fader alpha {fader.GetComponent<Image>().color.a:0.00}");
            FrameLoop.KeyUp(key);
            PlayFor(TrainingKey.WU0, 1.5f);
            Frame.Say($"released early: bars shown {bar.IsVisible() || fader.IsVisible()}, the training goes on {!Flow.Active("LoadingTrainingScene")}");
            FrameLoop.KeyDown(key);
            if (!Restarted($"holding [{key}]", () => FrameLoop.KeyUp(key))) return false;
            if (!Tools.PlayToResults(TrainingKey.WU0)) return false;
            ShowHitFeedback();
            return Tools.BackToMenu();
        }

        static void PlayFor(TrainingKey key, float seconds)
        {
            for (float t = 0f; t < seconds; t += Player.FrameTime) Flow.Play(key);
        }

        /// <summary>Waits for the restart (the loading scene), then continues to the training as the player does.</summary>
        static bool Restarted(string how, Action loading)
        {
            TrainingKey key = TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey;
            if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f)) return Flow.Fail("no restart through " + how);
            loading?.Invoke();
            if (!Tools.ContinueToTraining(key)) return false;
            Frame.Say($"{key} restarted through {how}: start kind {TrainingLoader.LastStartKind}");
            return true;
        }

        /// <summary>SHOOTVIVAL_V2 from the menu (or the custom setup that the custom visit launched): Tab opens its settings side panel (the training pauses), the timer module's
        /// duration (the level's 20 s) is changed to 10 and saved, the restart popup restarts it, and the restarted brain's
        /// timer reads 10.</summary>
        static bool VisitTune()
        {
            if (!(Flow.Active("LoadingTrainingScene") ? Tools.ContinueToTraining(TrainingKey.SHOOTVIVAL_V2) : Tools.PlayTraining(TrainingKey.SHOOTVIVAL_V2, toResults: false)))
                return false;
            UserCustomSettingsHUD hud = null;
            if (!Player.Until(() => (hud = Object.FindObjectOfType<UserCustomSettingsHUD>()) != null && ModuleButtons(hud).Any(), 5f))
                return Flow.Fail("the settings panel lists no modules");
            Frame.Say("settings panel modules: " + string.Join(", ", ModuleButtons(hud).Select(b =>
                $"{b.GetComponentInChildren<TMP_Text>().text} ({(((Image)Get(b.GetComponentInChildren<ModuleEnabledSideColor>(), "targetImage")).color == (Color)Get(b.GetComponentInChildren<ModuleEnabledSideColor>(), "enabledColor") ? "on" : "off")})")) +
                $"; custom setup's save state shown {Flow.Child(hud.gameObject, "SaveState").activeSelf}, reset shown {Flow.Child(hud.gameObject, "ResetButton").activeSelf}");
            Player.Wait(2f); // the panel's first showing slides it out again
            Flow.Press(KeyCode.Tab);
            Player.Wait(0.5f);
            var side = (RectTransform)Get(hud, "sidePanelRect");
            Frame.Say($"Tab: side panel at x {side.anchoredPosition.x} (hidden at {Get(hud, "sidePanelHiddenX")}), training paused: time scale {Time.timeScale}");
            Flow.Click(ModuleButtons(hud).First(b => b.GetComponentInChildren<TMP_Text>().text.StartsWith("Timer")).gameObject);
            Player.Wait(0.5f);
            var panel = (UserSettingsPanel)Get(hud, "modulePanel");
            UserSettingControlBase[] controls = panel.GetComponentsInChildren<UserSettingControlBase>();
            Frame.Say($"module panel '{((TMP_Text)Get(panel, "panelTitle")).text}': " + string.Join(", ", controls.Select(c => $"{((TMP_Text)Get(c, "labelText")).text} " +
                (c is UserSettingSliderControl s ? ((TMP_Text)Get(s, "valueInput")).text : c is UserSettingToggleControl t ? ((Slider)Get(Get(t, "toggle"), "_slider")).value.ToString() : ""))));
            var duration = controls.OfType<UserSettingSliderControl>().FirstOrDefault(c => ((TMP_Text)Get(c, "labelText")).text == "Duration (s)");
            if (duration == null) return Flow.Fail("no duration slider");
            Frame.Slide((Slider)Get(duration, "slider"), 10f);
            Frame.Say($"changed: save state '{((TMP_Text)Get(hud, "statusLabel")).text}'");
            Flow.Click(((Button)Get(hud, "saveButton")).gameObject);
            if (!(PopupsManager.instance.currentPopup is BuildablePopUp popUp)) return Flow.Fail("no restart popup after saving");
            Frame.Say($"saved: '{((TMP_Text)Get(hud, "statusLabel")).text}'; popup '{popUp.transform.Find("Body").GetComponent<TMP_Text>().text}'");
            Flow.Click(Flow.Child(popUp.gameObject, "ConfirmButton"));
            if (!Restarted("the settings panel's restart popup", null)) return false;
            var runner = (DradeRa.DradeRaRunner)Get(Object.FindObjectOfType<TrainingParent>(), "_brainRunner");
            float read = runner.RuntimeModules.OfType<TimerTModule>().First().trainingDuration;
            Frame.Say($"after the restart the brain's timer duration reads {read}");
            if (read != 10f) return Flow.Fail("the restarted training did not read the saved value");
            if (!Tools.PlayToResults(TrainingKey.SHOOTVIVAL_V2)) return false;
            // A custom setup's results screen writes the values saved in training back to the setup.
            string setup = TrainingConfig.GetCurrentTrainingData().customSaveStateId;
            if (!string.IsNullOrEmpty(setup))
            {
                Player.Wait(1f);
                var stored = CustomDB.GetSaveState(setup);
                Player.Until(() => stored.IsCompleted, 10f);
                List<DradeRa.ValueOverride> kept = stored.Result?.GetOverrides() ?? new List<DradeRa.ValueOverride>();
                Frame.Say($"custom setup '{stored.Result?.name}' keeps: " + string.Join(", ", kept.Select(o => $"{o.fieldName} {o.constantValue}")));
                if (!kept.Any(o => o.fieldName == "trainingDuration" && o.constantValue == "10")) return Flow.Fail("the custom setup did not keep the saved value");
            }
            return Tools.BackToMenu();
        }

        static IEnumerable<Button> ModuleButtons(UserCustomSettingsHUD hud) => ((Transform)Get(hud, "moduleButtonContainer")).GetComponentsInChildren<Button>(true);
    }
}
