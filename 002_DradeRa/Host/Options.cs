// Part of the host example: the training section's options as the game's prefab files make them: the detail panel's
// configuration items (level, locked level, survival record, lane, team, AI enemy), its training / survival tabs, its
// champion button and favourite heart; the champion choice and the routine's configuration popups (their factories stand
// in MainScene); the survival variant's own manager (ShootvivalManager). The `options` visit clicks the game's own buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Options
    {
        public static void DefinePrefabs()
        {
            DefinePrefab("ConfigItemLane", () => Toggles<ConfigurationItemLane>("ConfigItemLane", "laneToggles", "OnLaneToggle", "Top", "Mid", "Bot", "Random"));
            DefinePrefab("ConfigItemTeam", () => Toggles<ConfigurationItemTeam>("ConfigItemTeam", "teamToggles", "OnTeamToggle", "Red", "Blue", "Random"));
            DefinePrefab("ConfigItemLevel", Level);
            DefinePrefab("ConfigItemLockedLevel", LockedLevel);
            DefinePrefab("ConfigItemSurvivalRecord", SurvivalRecord);
            DefinePrefab("ConfigItemEnemySelection", EnemySelectionButton);
            DefinePrefab("ConfigItemEnemySelect", () => ChampionChoice<ConfigurationItemEnemySelect>("ConfigItemEnemySelect"));
            DefinePrefab("ConfigItemChampionSelect", () => ChampionChoice<ConfigurationItemChampionSelect>("ConfigItemChampionSelect"));
            DefinePrefab("ChampionSelectionItem", ChampionItem);
            DefinePrefab("TrainingChampionSelectionPopUp", ChampionPopUp);
            DefinePrefab("TrainingConfigurationPopUp", ConfigurationPopUp);
            // SHOOTVIVAL_V2's survival variant: chasing casters around it (as SHOOT_DODGE's), DEFENSIVE_KITING's melee champions
            // and minions.
            DefinePrefab("ShootvivalManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(ShootvivalManager));
                var manager = root.GetComponent<ShootvivalManager>();
                var casters = Node<ChasingCastersSpawner>("CastersSpawner", root.transform, typeof(RandomPositionCircularArea));
                Set(casters.GetComponent<RandomPositionCircularArea>(), "_radiusRange", new RangeValues(9f, 13f));
                Set(manager, "_championSpawner", casters);
                var kiting = Prefab("DefensiveKitingManager").GetComponent<DefensiveKitingManager>();
                Set(manager, "_meleeSpawner", Object.Instantiate((ChasingChampionSpawner)Get(kiting, "_meleeSpawner"), root.transform));
                Set(manager, "_minionSpawner", Object.Instantiate((ChasingMinionSpawner)Get(kiting, "_minionSpawner"), root.transform));
                return root;
            });
            Flow.Visits["options"] = Visit;
        }

        // ---------------- the detail panel ----------------

        /// <summary>The detail panel's options (the hook in Scenes' TrainingBody): its config items' parent (where the
        /// zone tiler lays them out), the training / survival tabs, the champion button and the favourite heart.</summary>
        public static void AddToDetailPanel(TrainingDetailPanel detail)
        {
            Transform t = detail.transform;
            var tiler = Node<SmartConfigZoneTiler>("ConfigItems", t);
            Set(tiler, "_configItemsList", ConfigItems);
            Set(detail, "_configItemsParent", tiler.transform);
            Set(detail, "_configItemsList", ConfigItems);
            Set(detail, "_configZoneTiler", tiler);
            // Option i is _modeByIndex[i]: survival, then training (the tab the panel opens on). The custom view's selector
            // is its own (not global), so that it doesn't switch the normal view's mode.
            Set(detail, "_normalTypeSelector", TypeSelector("TrainingTypeSelector", t, true));
            Set(detail, "_customTypeSelector", TypeSelector("CustomTypeSelector", t, false));

            GameObject champion = Node("Champion", t);
            Set(detail, "_championRoot", champion);
            Set(detail, "_championIcon", Node<Image>("Icon", champion.transform));
            Set(detail, "_championButton", Node<Button>("ChampionButton", champion.transform, typeof(Image)));

            var heart = Node<FavouriteToggle>("FavouriteToggle", t, typeof(Toggle), typeof(Image));
            Set(heart, "_toggle", heart.GetComponent<Toggle>());
            Set(heart, "_heartTransform", (RectTransform)Node("Heart", heart.transform, typeof(Image)).transform);
        }

        static TrainingTypeSelector TypeSelector(string name, Transform parent, bool global)
        {
            var selector = Node<SegmentedSelector>(name, parent);
            var options = new[] { "SurvivalTab", "TrainingTab" }.Select(tab =>
            {
                var button = Node<Button>(tab, selector.transform, typeof(Image));
                return new SegmentedSelector.Option { tab = (RectTransform)button.transform, label = Node<TextMeshProUGUI>("Label", button.transform), button = button };
            }).ToList();
            Set(selector, "_options", options);
            Set(selector, "_defaultIndex", 1);
            var type = selector.gameObject.AddComponent<TrainingTypeSelector>();
            Set(type, "_selector", selector);
            Set(type, "_isGlobal", global);
            return type;
        }

        static ConfigItemsListSO _configItems;

        /// <summary>The configuration items by key (one asset, shared by the detail panel and the routine's popup).</summary>
        static ConfigItemsListSO ConfigItems => _configItems ??= Items(
            ("LEVEL", "ConfigItemLevel", TileSize.Full), ("LOCKED_LEVEL", "ConfigItemLockedLevel", TileSize.Half), ("SURVIVAL_RECORD", "ConfigItemSurvivalRecord", TileSize.Full),
            ("LANE", "ConfigItemLane", TileSize.Half), ("TEAM", "ConfigItemTeam", TileSize.Half),
            ("ENEMY_SELECTION", "ConfigItemEnemySelection", TileSize.Half));

        static ConfigItemsListSO Items(params (string key, string prefab, TileSize size)[] items)
        {
            var list = ScriptableObject.CreateInstance<ConfigItemsListSO>();
            Set(list, "_configurationItemsList", items.Select(i => new ConfigurationItems
            {
                ConfigurationKey = i.key, ConfigurationItemPrefab = Prefab(i.prefab).GetComponent<BaseConfigurationItem>(), TileSize = i.size,
            }).ToList());
            return list;
        }

        // ---------------- the configuration items ----------------

        /// <summary>A tile of toggles in a group, in the order of the enum they stand for; each calls the tile with itself.</summary>
        static GameObject Toggles<T>(string name, string field, string method, params string[] toggles) where T : BaseConfigurationItem
        {
            var item = Node<T>(name, null, typeof(ToggleGroup));
            Set(item, field, toggles.Select(n =>
            {
                var toggle = Node<Toggle>(n, item.transform, typeof(Image));
                toggle.group = item.GetComponent<ToggleGroup>();
                Node<TextMeshProUGUI>("Label", toggle.transform).text = n;
                Persist(toggle, item, method, toggle);
                return toggle;
            }).ToArray());
            return item.gameObject;
        }

        /// <summary>The level selector: the level track (Levels.cs), its fitter and the relevel animation with its note.</summary>
        static GameObject Level()
        {
            var item = Node<ConfigurationItemLevelSelector>("ConfigItemLevel", null, typeof(LevelSelectorFitter));
            LevelSelectorTrack track = Levels.Track(item.transform);
            Set(item, "_track", track);
            Set(item.GetComponent<LevelSelectorFitter>(), "_content", (RectTransform)track.transform);
            Set(item, "_fitter", item.GetComponent<LevelSelectorFitter>());
            var relevel = Node<RelevelAnimation>("Relevel", item.transform, typeof(CanvasGroup), typeof(TooltipTrigger));
            Set(relevel, "_track", track);
            Set(relevel, "_note", Node<TextMeshProUGUI>("Note", relevel.transform));
            Set(relevel, "_noteGroup", relevel.GetComponent<CanvasGroup>());
            Set(relevel, "_infoTooltip", relevel.GetComponent<TooltipTrigger>());
            Set(item, "_relevelAnimation", relevel);
            return item.gameObject;
        }

        static GameObject LockedLevel()
        {
            var item = Node<ConfigurationItemLockedLevel>("ConfigItemLockedLevel", null, typeof(TooltipTrigger));
            Set(item, "_levelText", Node<TextMeshProUGUI>("Level", item.transform));
            Set(item, "_levelSlider", Node<Slider>("Slider", item.transform));
            Set(item, "_tooltipTrigger", item.GetComponent<TooltipTrigger>());
            return item.gameObject;
        }

        static GameObject SurvivalRecord()
        {
            var item = Node<ConfigurationItemSurvivalRecord>("ConfigItemSurvivalRecord", null);
            RectTransform body = (RectTransform)Node("Body", item.transform).transform;
            RectTransform row = (RectTransform)Node("RecordRow", body, typeof(CanvasGroup)).transform;
            Set(item, "_recordBody", body);
            Set(item, "_recordRow", row);
            Set(item, "_recordText", Node<TextMeshProUGUI>("Record", row));
            GameObject context = Node("ContextRow", body);
            Set(item, "_contextRow", context);
            Set(item, "_positionText", Node<TextMeshProUGUI>("Position", context.transform));
            Set(item, "_topScoreText", Node<TextMeshProUGUI>("TopScore", context.transform));
            return item.gameObject;
        }

        /// <summary>The AI enemy's tile: the enemy's name and icon, a button that opens the champion popup with the enemy list.</summary>
        static GameObject EnemySelectionButton()
        {
            var item = Node<ConfigurationItemEnemySelectButton>("ConfigItemEnemySelection", null);
            Set(item, "_button", Node<Button>("Button", item.transform, typeof(Image)));
            Set(item, "_championIcon", Node<Image>("Icon", item.transform));
            Set(item, "_championNameText", Node<TextMeshProUGUI>("Name", item.transform));
            Set(item, "_popUpPrefab", Prefab("TrainingChampionSelectionPopUp"));
            Set(item, "_enemySelectionItem", Prefab("ConfigItemEnemySelect").GetComponent<BaseConfigurationItem>());
            return item.gameObject;
        }

        /// <summary>A champion choice (the player's or the AI enemy's): the chosen name, the 3D portrait (missing art: a blank
        /// model per catalogue champion) and the grid of the catalogue's champions, the unavailable ones apart.</summary>
        static GameObject ChampionChoice<T>(string name) where T : BaseConfigurationItem
        {
            var item = Node<T>(name, null);
            Set(item, "_championNameText", Node<TextMeshProUGUI>("Name", item.transform));
            var portrait = Node<ChampionCameraPortrait>("Portrait", item.transform);
            Set(portrait, "champions", ChampionManager.GetPlayableChampions().Concat(ChampionManager.GetAiChampionList()).Select(c => c.keyName).Distinct()
                .Select(key => { GameObject model = Node(key, portrait.transform); model.SetActive(false); return new ChampionCameraPortrait.Champion { keyName = key, champion = model }; })
                .ToArray());
            Set(item, "_championCameraPortrait", portrait);
            if (item is ConfigurationItemEnemySelect)
            {
                // The enemies a player may pick: the AI list the laning drill plays (Laning.cs), Caitlyn.
                var enemies = ScriptableObject.CreateInstance<EnemyAIChampionsSO>();
                ((List<AIChampion>)Get(enemies, "championList")).Add(new AIChampion { championName = "Caitlyn" });
                Set(item, "_availableChampionsSO", enemies);
            }
            var grid = Node<ChampionSelection>("ChampionSelection", item.transform);
            Set(grid, "_championItemTemplate", Prefab("ChampionSelectionItem"));
            Set(grid, "_contentRect", (RectTransform)grid.transform);
            Set(grid, "_availableChampionLayoutParent", Node("Available", grid.transform).transform);
            Set(grid, "_unavailableChampionLayoutParent", Node("Unavailable", grid.transform).transform);
            Set(grid, "_unavailableTitle", Node("UnavailableTitle", grid.transform));
            return item.gameObject;
        }

        static GameObject ChampionItem()
        {
            var item = Node<ChampionSelectionItem>("ChampionSelectionItem", null, typeof(Button), typeof(Image));
            Set(item, "_championIcon", Node<Image>("Icon", item.transform));
            foreach (string mask in new[] { "_selectedMask", "_notAvailableMask" })
            {
                GameObject node = Node(mask.TrimStart('_'), item.transform, typeof(Image));
                node.SetActive(false);
                Set(item, mask, node);
            }
            var lockIcon = Node<Image>("LockIcon", item.transform);
            lockIcon.gameObject.SetActive(false);
            Set(item, "_lockIcon", lockIcon);
            return item.gameObject;
        }

        static GameObject ChampionPopUp()
        {
            var popUp = Node<TrainingChampionSelectionPopUp>("TrainingChampionSelectionPopUp", null, typeof(CanvasGroup));
            Set(popUp, "_trainingTitle", Node<TextMeshProUGUI>("Title", popUp.transform));
            Set(popUp, "_championContentParent", Node("Content", popUp.transform).transform);
            OnClick(Node<Button>("CloseButton", popUp.transform, typeof(Image)), popUp.OnClosePopUp);
            return popUp.gameObject;
        }

        /// <summary>The routine item's settings popup: the training's items, its start button (the factory's default action)
        /// and a close button.</summary>
        static GameObject ConfigurationPopUp()
        {
            var popUp = Node<TrainingConfigurationPopUp>("TrainingConfigurationPopUp", null, typeof(CanvasGroup));
            Set(popUp, "_basePopup", (RectTransform)popUp.transform);
            Set(popUp, "_trainingTitle", Node<TextMeshProUGUI>("Title", popUp.transform));
            Set(popUp, "_layoutContentParent", Node("Items", popUp.transform).transform);
            var start = Node<Button>("StartButton", popUp.transform, typeof(Image));
            Set(popUp, "_buttonText", Frame.Localized("Label", start.transform));
            Set(popUp, "_buttons", new[] { start });
            OnClick(Node<Button>("CloseButton", popUp.transform, typeof(Image)), popUp.OnClosePopUp);
            return popUp.gameObject;
        }

        // ---------------- MainScene and the routine ----------------

        /// <summary>The factories that open the champion choice and the routine's settings popup (the hook in Scenes' MainScene).</summary>
        public static void AddToMainScene(GameObject canvas)
        {
            var champions = Node<TrainingChampionSelectionFactory>("TrainingChampionSelectionFactory", canvas.transform);
            Set(champions, "_popUpPrefab", Prefab("TrainingChampionSelectionPopUp"));
            Set(champions, "_championSelectionItem", Prefab("ConfigItemChampionSelect").GetComponent<BaseConfigurationItem>());
            var configuration = Node<TrainingConfigurationFactory>("TrainingConfigurationFactory", canvas.transform);
            Set(configuration, "_configPopUpPrefab", Prefab("TrainingConfigurationPopUp"));
            Set(configuration, "_configItemsList", ConfigItems);
        }

        /// <summary>The routine item's settings and champion buttons (the hook in Home's routine panel).</summary>
        public static void AddToRoutineItem(RoutineItemInfoPanel info)
        {
            var settings = Node<Button>("SettingsButton", info.transform, typeof(Image));
            OnClick(settings, info.OnSettingsButton);
            Set(info, "_trainingConfigButton", settings.gameObject);
            var champion = Node<Button>("ChampionButton", info.transform, typeof(Image));
            OnClick(champion, info.OnChampionSelectionButton);
            Set(info, "_champSelectButton", champion.gameObject);
        }

        // ---------------- the visit ----------------

        /// <summary>LH's lane and team picked and played; the survival tabs of LH, SHOOTVIVAL_V2, SKILLSHOOTER and SHOOT_DODGE
        /// played to their survival boards; SKILLSHOOTER's champion choice (a premium champion locked, a free one other than
        /// Ezreal picked and played); the favourite heart; the laning drill's AI enemy; the routine item's settings and
        /// champion buttons.</summary>
        static bool Visit()
        {
            TrainingDetailPanel detail = Select(TrainingKey.LH, TaskModes.TRAINING);
            if (detail == null) return false;
            var heart = detail.GetComponentInChildren<FavouriteToggle>().GetComponent<Toggle>();
            Console.WriteLine($"[host] LH favourite: {(heart.isOn ? "on" : "off")} (heart interactable: {heart.interactable}); first card: {FirstCard()}");
            if (!heart.isOn)
            {
                Flow.Click(heart.gameObject);
                Console.WriteLine($"[host] LH favourite: {(heart.isOn ? "on" : "off")}; favourites {string.Join(", ", Object.FindObjectOfType<FavouritesHandler>().Favourites)}; first card: {FirstCard()}");
            }
            // A level above the highest unlocked one: its circle is locked and says so, and a click leaves the level as it is.
            Player.Wait(0.5f);
            LevelSelectorSlotView locked = detail.GetComponentsInChildren<LevelSelectorSlotView>().FirstOrDefault(v => v.Slot.IsLevel && v.Slot.look == LevelLook.Locked);
            if (locked == null) return Flow.Fail("no locked level shown");
            Flow.Click(locked.gameObject);
            TooltipTrigger tip = locked.GetComponent<TooltipTrigger>();
            Console.WriteLine($"[host] locked level {locked.Slot.level} clicked: level {Current(detail).level} (highest unlocked {Current(detail).highestUnlockedLevel}); " +
                              $"its tooltip {(tip.enabled ? "on" : "off")}: \"{LocalizationManager.instance.GetLocalizedValue((string)Get(tip, "_descriptionKey"))}\"");
            // Level 1 chosen on the track (the operator's LH documents stop at level 1).
            Flow.Click(detail.GetComponentsInChildren<LevelSelectorSlotView>().First(v => v.Slot.IsLevel && v.Slot.level == 1).gameObject);
            Console.WriteLine($"[host] level 1 clicked: level {Current(detail).level}");
            Flow.Click(Flow.Child(Items(detail).OfType<ConfigurationItemLane>().Single().gameObject, "Bot"));
            Flow.Click(Flow.Child(Items(detail).OfType<ConfigurationItemTeam>().Single().gameObject, "Blue"));
            ShowItems(detail);
            Flow.Click(PlayButton(detail));
            if (!PlayToResults(TrainingKey.LH, Microgames2.PlayLastHit, () =>
                {
                    var manager = Object.FindObjectOfType<LastHitMicrogameManager>();
                    Console.WriteLine($"[host] LH played on lane {Get(manager, "_lane")}, team {Get(manager, "_side")}");
                })) return false;

            // The survival tabs, each played until its lives run out: LH's (its modifiers raise the champion's attack speed and
            // damage over time); SHOOTVIVAL_V2's, on its own manager, with Ghost against its chasers; SKILLSHOOTER's and SHOOT_DODGE's.
            if (!Survival(TrainingKey.LH, Microgames2.PlayLastHit) || !Survival(TrainingKey.SHOOTVIVAL_V2, Kiting.PlayDefensiveKiting) ||
                !Survival(TrainingKey.SKILLSHOOTER, Flow.ShootNearestEnemy) || !Survival(TrainingKey.SHOOT_DODGE, Flow.ShootNearestEnemy)) return false;

            // SKILLSHOOTER's champion button: the catalogue's playable champions; an unpaid player can't pick a premium one.
            detail = Select(TrainingKey.SKILLSHOOTER, TaskModes.TRAINING);
            if (detail == null) return false;
            Flow.Click(Flow.Child(detail.gameObject, "ChampionButton"));
            Player.Wait(0.5f);
            ChampionSelection grid = Object.FindObjectOfType<ChampionSelection>();
            ChampionSelectionItem[] champions = ShowChampions(grid);
            ChampionSelectionItem premium = champions.FirstOrDefault(c => !c.GetChampion().isFree);
            if (premium != null)
            {
                Flow.Click(premium.gameObject);
                Console.WriteLine($"[host] {premium.GetChampion().keyName} clicked: training champion still {Current(detail).championSO.keyName}");
            }
            ChampionSelectionItem free = champions.FirstOrDefault(c => c.IsAvailable && c.GetChampion().isFree && c.GetChampion().keyName != "Ezreal");
            if (free == null) return Flow.Fail("no free champion other than Ezreal");
            Flow.Click(free.gameObject);
            Console.WriteLine($"[host] {free.GetChampion().keyName} clicked: training champion {Current(detail).championSO.keyName}");
            PopupsManager.instance.Close();
            Player.Frame();
            // The panel comes back on the mode last played (its survival tab).
            Flow.Click(PlayButton(Select(TrainingKey.SKILLSHOOTER, TaskModes.TRAINING)));
            if (!PlayToResults(TrainingKey.SKILLSHOOTER, PlaySkillShooter, () =>
                {
                    ChampionController c = MobaTrainingParent.GetChampionPlayer();
                    Console.WriteLine($"[host] SKILLSHOOTER spawned champion {c.ChampionDataSo.Keyname} ({c.name})");
                })) return false;
            // Ezreal is picked back (the drill's other players cast his Q).
            detail = Select(TrainingKey.SKILLSHOOTER, TaskModes.TRAINING);
            Flow.Click(Flow.Child(detail.gameObject, "ChampionButton"));
            Player.Wait(0.5f);
            Flow.Click(Object.FindObjectOfType<ChampionSelection>().GetComponentsInChildren<ChampionSelectionItem>().First(c => c.GetChampion().keyName == "Ezreal").gameObject);
            PopupsManager.instance.Close();
            Player.Frame();
            Console.WriteLine($"[host] SKILLSHOOTER champion back to {Current(detail).championSO.keyName}");

            // The laning drill's AI enemy tile opens the champion popup with the enemies a player may pick.
            detail = Select(TrainingKey.LAINING_MICROGAME, TaskModes.TRAINING);
            ConfigurationItemEnemySelectButton enemy = Items(detail).OfType<ConfigurationItemEnemySelectButton>().FirstOrDefault();
            if (enemy == null) return Flow.Fail("no enemy tile");
            Console.WriteLine($"[host] LAINING_MICROGAME enemy tile: {((TMP_Text)Get(enemy, "_championNameText")).text}");
            Flow.Click(((Button)Get(enemy, "_button")).gameObject);
            Player.Wait(0.5f);
            ShowChampions(Object.FindObjectOfType<ChampionSelection>());
            PopupsManager.instance.Close();
            Player.Frame();
            return Routine();
        }

        /// <summary>A survival tab (its record tile) played to its results and survival board: the lives, the over-time
        /// modifiers and summoner spells the manager gives the champion, and its attack speed and damage at the end.</summary>
        static bool Survival(TrainingKey key, Action play)
        {
            TrainingDetailPanel detail = Select(key, TaskModes.SURVIVAL);
            if (detail == null) return false;
            Player.Wait(1f);
            ShowItems(detail);
            Flow.Click(PlayButton(detail));
            (float speed, int damage) start = default;
            return PlayToResults(key, play, () =>
                {
                    ChampionController c = MobaTrainingParent.GetChampionPlayer();
                    start = (c.GetAttackSpeed(), c.GetAttackDamage());
                    Console.WriteLine($"[host] {TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey}: lives {(Object.FindObjectOfType<TrainingParent>().TrainingEndHandler as LivesTrainingEndHandler)?.MaxLives}, " +
                                      $"over-time modifiers {string.Join(", ", c.GetComponents<Modifier>().Select(m => m.GetType().Name))}, summoner spells " +
                                      string.Join(", ", new[] { SpellType.Flash, SpellType.Ghost }.Select(c.SpellCasterManager.GetSummonerSpell).Where(s => s != null).Select(s => $"{s.name} ({s.CasteableData.coolDown} s)")));
                }, () =>
                {
                    ChampionController c = MobaTrainingParent.GetChampionPlayer();
                    Console.WriteLine($"[host] after {ProgressionTimer.CurrentTime():0} s: attack speed {start.speed:0.00} -> {c.GetAttackSpeed():0.00}, attack damage {start.damage} -> {c.GetAttackDamage()}");
                });
        }

        /// <summary>The home routine's item (after the routine visit's evaluation has started): its settings and champion
        /// buttons, shown to subscribers only; each opens its popup.</summary>
        static bool Routine()
        {
            if (TailoredRoutineManager.CurrentStatus == TailoredRoutineManager.Status.ConfigurationPending && !Flow.Visits["routine"]()) return false;
            Flow.Click(Flow.Child(MainManager.instance.header, "HomeButton"));
            Player.Wait(0.5f);
            Home.ClickThroughTutorial();
            RoutineItemInfoPanel info = Object.FindObjectsOfType<RoutineItemInfoPanel>().FirstOrDefault(i => i.gameObject.activeInHierarchy);
            if (info == null) return Flow.Fail("no routine item shown");
            GameObject settings = Flow.Child(info.gameObject, "SettingsButton"), champion = Flow.Child(info.gameObject, "ChampionButton");
            var item = (TrainingConfigData)Get(info, "trainingConfig");
            Console.WriteLine($"[host] routine item {item.trainingTitle.trainingKey} (subscription valid: {SubscriptionHandler.HasValidSubscription()}): " +
                              $"settings button shown {settings.activeInHierarchy}, champion button shown {champion.activeInHierarchy}");
            foreach (GameObject button in new[] { settings, champion }.Where(b => b.activeInHierarchy))
            {
                Flow.Click(button);
                Player.Wait(0.5f);
                PopupParent popUp = PopupsManager.instance.currentPopup;
                Console.WriteLine($"[host] {button.name} opens {popUp?.name ?? "nothing"}: " +
                                  string.Join(", ", popUp == null ? new string[0] : popUp.GetComponentsInChildren<BaseConfigurationItem>().Select(i => i.GetType().Name)));
                if (popUp != null) PopupsManager.instance.Close();
                Player.Frame();
            }
            return true;
        }

        // ---------------- the visit's helpers ----------------

        static TrainingKey FirstCard() => Flow.Cards().OrderBy(c => c.transform.GetSiblingIndex()).First().training;

        /// <summary>Opens the training section (the menu comes back from a training on it), selects a card and the tab of a
        /// mode (the panel opens on the mode last played, else the tab last chosen).</summary>
        static TrainingDetailPanel Select(TrainingKey key, TaskModes mode)
        {
            static bool Built() => Object.FindObjectOfType<TrainingBodyManager>() is TrainingBodyManager b && (bool)Get(b, "_buildComplete");
            if (!Built()) Flow.Click(Flow.Child(MainManager.instance.header, "TrainingsButton"));
            if (!Player.Until(Built, 10f)) { Flow.Fail("no training cards"); return null; }
            Flow.DismissPopups();
            TrainingCard card = Flow.Cards().FirstOrDefault(c => c.training == key);
            if (card == null) { Flow.Fail("no card " + key); return null; }
            Flow.Select(card);
            var detail = Object.FindObjectOfType<TrainingDetailPanel>();
            if ((TaskModes)Get(detail, "_currentTaskMode") != mode) Flow.Click(Flow.Child(detail.gameObject, mode == TaskModes.SURVIVAL ? "SurvivalTab" : "TrainingTab"));
            return detail;
        }

        static TrainingConfigData Current(TrainingDetailPanel detail) => (TrainingConfigData)Get(detail, "_currentConfigData");

        static GameObject PlayButton(TrainingDetailPanel detail) => ((Button)Get(detail, "_playButton")).gameObject;

        static BaseConfigurationItem[] Items(TrainingDetailPanel detail) =>
            ((Transform)Get(detail, "_configItemsParent")).GetComponentsInChildren<BaseConfigurationItem>().ToArray();

        /// <summary>What the detail panel shows: the mode, the champion and each configuration item with its state.</summary>
        static void ShowItems(TrainingDetailPanel detail)
        {
            TrainingConfigData data = Current(detail);
            Console.WriteLine($"[host] {data.trainingTitle.trainingKey} detail: mode {Get(detail, "_currentTaskMode")}, champion {(((GameObject)Get(detail, "_championRoot")).activeSelf ? data.championSO.keyName : "none")}, " +
                              $"args {string.Join(", ", data.args.Select(a => $"{a.Key}={a.Value}"))}");
            foreach (BaseConfigurationItem item in Items(detail))
                Console.WriteLine($"[host]   item {item.GetType().Name}: " + (item is ConfigurationItemLevelSelector level ? Track(level) : string.Join(" ", item.GetComponentsInChildren<Toggle>().Where(t => t.isOn).Select(t => t.name + " on")
                    .Concat(item.GetComponentsInChildren<TMP_Text>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)).Select(t => $"{t.name} \"{t.text}\"")))));
        }

        static string Track(ConfigurationItemLevelSelector item)
        {
            LevelSelectorState state = ((LevelSelectorTrack)Get(item, "_track")).State;
            return $"level {state.selectedLevel} selected, highest unlocked {state.highestUnlockedLevel}";
        }

        /// <summary>The champion grid: each champion, whether it can be picked, its lock and tooltip.</summary>
        static ChampionSelectionItem[] ShowChampions(ChampionSelection grid)
        {
            ChampionSelectionItem[] items = grid.GetComponentsInChildren<ChampionSelectionItem>();
            foreach (ChampionSelectionItem item in items)
            {
                TooltipTrigger tooltip = item.GetComponent<TooltipTrigger>();
                Console.WriteLine($"[host] champion {item.GetChampion().keyName}: {(item.GetChampion().isFree ? "free" : "premium")}, available {item.IsAvailable}, " +
                                  $"locked {((Image)Get(item, "_lockIcon")).gameObject.activeSelf}, selected {((GameObject)Get(item, "_selectedMask")).activeSelf}" +
                                  (tooltip != null ? $", tooltip \"{LocalizationManager.instance.GetLocalizedValue((string)Get(tooltip, "_descriptionKey"))}\"" : ""));
            }
            return items;
        }

        /// <summary>SKILLSHOOTER, one frame: Ezreal throws his Q at the nearest target; a champion whose abilities the drill
        /// turns off (none of its aim abilities) walks to it.</summary>
        static void PlaySkillShooter()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            Actor target = Flow.NearestEnemy();
            if (champion == null || target == null) return;
            if (champion.SpellCasterManager.castingSlots.Any(s => s?.BaseCasteable is EzrealQ)) Flow.ShootNearestEnemy();
            else if (Time.frameCount % 30 == 0) Flow.PointAndPress(target.transform.position, KeyAction.evtPlayerMoveClick);
        }

        /// <summary>The training Play loaded, played to its results screen (its board shown), then the main menu again.</summary>
        static bool PlayToResults(TrainingKey key, Action play, Action started, Action ended = null)
        {
            if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f)) return Flow.Fail("the training did not start");
            if (!Tools.ContinueToTraining(key)) return false;
            if (!Player.Until(() => MobaTrainingParent.GetChampionPlayer() != null, 10f)) return Flow.Fail("no champion");
            started();
            if (!Player.Until(() => { play(); Player.Frame(); return Object.FindObjectOfType<ResultsCanvas>() != null; }, 600f))
                return Flow.Fail("the training did not end");
            ended?.Invoke();
            ResultsCanvas results = Object.FindObjectOfType<ResultsCanvas>();
            Player.Wait(2f);
            TrainingResultsDisplayer shown = results.trainingResultsDisplayer;
            Console.WriteLine($"[host] results screen: {shown.trainingTitleText.text} {shown.trainingLevelText.text}, score {((TMP_Text)Get(shown.resultsScoreDisplayer, "_scoreValueText")).text}");
            Rankings.ShowBoard(results);
            return Tools.BackToMenu();
        }
    }
}
