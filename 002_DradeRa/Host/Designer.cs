// Part of the host example: the designer's other tools in the training scene: the legacy value console that
// ConsoleInstantiator spawns for an account that edits configs (the console prefab with ConsoleManager, ConsoleGenerator
// and the elements its code instantiates), and the F2 tools hub's "Level debug" and "Generation target" rows; the
// `console` visit.
using System;
using System.Collections.Generic;
using System.Linq;
using DebugTools.GenerationTarget;
using DebugTools.LevelDebug;
using DebugTools.ToolsHub;
using DebugTools.ToolsHub.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static DradeRaHost.HostAssets;
using static UnityEngine.UIElements.UQueryExtensions;
using Object = UnityEngine.Object;
using UI = UnityEngine.UIElements;

namespace DradeRaHost
{
    public static class Designer
    {
        const TrainingKey Levelled = TrainingKey.AIM_WARM_UP;

        // ---------- prefabs and scene parts ----------

        public static void DefinePrefabs()
        {
            // A training's manager names no brain of its own (a brain training's comes from its definition), so that the
            // tools hub tells the brain trainings from the others.
            // The console element's generator is handed to it when the generator instantiates it.
            LeftEmpty.UnionWith(new[] { "TrainingParent.dradeRaConfig", "ConsoleElement.consoleGenerator" });
            DefinePrefab("Console", ConsolePrefab);
            DefinePrefab("ConsoleInputField", () => InputField("ConsoleInputField", null).gameObject);
            DefinePrefab("ConsoleDropdownField", () =>
            {
                var field = Node<ConsoleDropdownField>("ConsoleDropdownField", null, typeof(TMP_Dropdown), typeof(Image));
                field.dropdownField = field.GetComponent<TMP_Dropdown>();
                Set(field, "title", Node<TextMeshProUGUI>("Title", field.transform));
                Persist(field.dropdownField, field, "SetDropdownValue");
                return field.gameObject;
            });
            DefinePrefab("ConsoleElement", () => Fields(Node<ConsoleElement>("ConsoleElement", null, typeof(ScrollRect))));
            DefinePrefab("EmptyConsoleElement", () => Fields(Node<EmptyConsoleElement>("EmptyConsoleElement", null, typeof(ScrollRect))));
            DefinePrefab("LogaritmicConsoleElement", () =>
            {
                var element = Node<LogaritmicConsoleElement>("LogaritmicConsoleElement", null);
                foreach (string name in new[] { "initialValue", "scalingFactor", "constantValue", "simulatedProgressionValue" })
                {
                    ConsoleInputField input = InputField(name, element.transform);
                    ((TMP_Text)Get(input, "title")).text = name;
                    Set(element, name + "InputField", input);
                    UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(input.inputField.onValueChanged, element.UpdateShownFormula);
                }
                Set(element, "formulaResultText", Node<TextMeshProUGUI>("FormulaResult", element.transform));
                return element.gameObject;
            });
            DefinePrefab("LogaritmicChampionConsoleElement", () =>
            {
                var element = Selector<LogaritmicChampionConsoleElement>("variablesDropdown", "ChangeShownFormula");
                Set(element, "_emptyConsoleElementPrefab", Component<EmptyConsoleElement>());
                Set(element, "fieldHolderRectContent", Node("Content", element.transform).transform);
                return element.gameObject;
            });
            DefinePrefab("LogaritmicConsoleElementHolder", () => Selector<LogaritmicConsoleElementHolder>("variablesDropdown", "ChangeShownFormula").gameObject);
            DefinePrefab("ChampionsConsoleElementsHolder", () =>
                Selector<ChampionsConsoleElementsHolder>("variablesDropdown", "ChangeShownVariable", ("addVariableButton", "AddNewVariable"), ("removeVariableButton", "RemoveVariable")).gameObject);
            DefinePrefab("ChampionsLogaritmicConsoleElementsHolder", () =>
                Selector<ChampionsLogaritmicConsoleElementsHolder>("championsDropdown", "ChangeShownChampion", ("addVariableButton", "AddNewVariable"), ("removeVariableButton", "RemoveVariable")).gameObject);
            DefinePrefab("SingleChampionConsoleElementsSelector", () =>
                Selector<SingleChampionConsoleElementsSelector>("variablesDropdown", "ChangeShownVariable", ("setVariableButton", "SetNewValue")).gameObject);
            DefinePrefab("SingleChampionLogaritmicConsoleElementsSelector", () =>
                Selector<SingleChampionLogaritmicConsoleElementsSelector>("variablesDropdown", "ChangeShownVariable", ("setVariableButton", "SetNewValue")).gameObject);
            Flow.Visits["console"] = VisitConsole;
        }

        /// <summary>The training scene's spawner of the legacy value console (it destroys itself unless the account edits
        /// configs).</summary>
        public static GameObject ConsoleInstantiator()
        {
            var instantiator = Node<ConsoleInstantiator>("ConsoleInstantiator", null);
            instantiator.prefab = Prefab("Console");
            return instantiator.gameObject;
        }

        /// <summary>The console: hidden until opened; its window holds the generator, whose panels it cycles with the
        /// title's arrows; Save writes the level (the manager keeps it disabled), Apply restarts with the edits.</summary>
        static GameObject ConsolePrefab()
        {
            var manager = Node<ConsoleManager>("Console", null, typeof(Canvas), typeof(CanvasGroup));
            var generator = Node<ConsoleGenerator>("Window", manager.transform, typeof(Image));
            Set(manager, "console", generator.gameObject);
            var title = Node<Text>("Title", generator.transform);
            Set(manager, "title", title);
            Persist(Node<Button>("PreviousButton", title.transform, typeof(Image)), manager, "OnShowPanel", number: 0);
            Persist(Node<Button>("NextButton", title.transform, typeof(Image)), manager, "OnShowPanel", number: 1);
            Set(manager, "_firestoreModeText", Node<TextMeshProUGUI>("FirestoreMode", generator.transform));
            var save = Node<Button>("SaveButton", generator.transform, typeof(Image));
            Persist(save, generator, "OnChangeTraining", number: 1);
            Set(manager, "_saveButton", save);
            Persist(Node<Button>("ApplyButton", generator.transform, typeof(Image)), generator, "OnChangeTraining", number: 0);
            OnClick(Node<Button>("CloseButton", generator.transform, typeof(Image)), manager.OnClose);
            generator.consoleElementPrefab = Component<ConsoleElement>();
            generator.logaritmicConsoleElementPrefab = Component<LogaritmicConsoleElement>();
            generator.logaritmicChampionConsoleElementPrefab = Component<LogaritmicChampionConsoleElement>();
            generator.logaritmicConsoleElementHolderPrefab = Component<LogaritmicConsoleElementHolder>();
            generator.championsConsoleElementHolderPrefab = Component<ChampionsConsoleElementsHolder>();
            generator.championsLogaritmicConsoleElementHolderPrefab = Component<ChampionsLogaritmicConsoleElementsHolder>();
            generator.singleChampionConsoleElementsSelector = Component<SingleChampionConsoleElementsSelector>();
            generator.singleChampionLogaritmicConsoleElementsSelector = Component<SingleChampionLogaritmicConsoleElementsSelector>();
            return manager.gameObject;
        }

        /// <summary>The prefab named after a component's type, as the component.</summary>
        static T Component<T>() where T : Component => Prefab(typeof(T).Name).GetComponent<T>();

        static ConsoleInputField InputField(string name, Transform parent)
        {
            var field = Node<ConsoleInputField>(name, parent, typeof(TMP_InputField), typeof(Image));
            field.inputField = field.GetComponent<TMP_InputField>();
            Set(field, "title", Node<TextMeshProUGUI>("Title", field.transform));
            return field;
        }

        /// <summary>A panel of fields: the field prefabs it instantiates into its scroll content.</summary>
        static GameObject Fields(MonoBehaviour element)
        {
            Set(element, "textInputField", Component<ConsoleInputField>());
            Set(element, "dropdownField", Component<ConsoleDropdownField>());
            Set(element, "scrollRectContent", Node("Content", element.transform).transform);
            return element.gameObject;
        }

        /// <summary>A panel with a dropdown that picks what it shows, and its buttons.</summary>
        static T Selector<T>(string dropdown, string onChange, params (string field, string call)[] buttons) where T : MonoBehaviour
        {
            var selector = Node<T>(typeof(T).Name, null);
            var list = Node<TMP_Dropdown>(dropdown, selector.transform, typeof(Image));
            Set(selector, dropdown, list);
            Persist(list, selector, onChange);
            foreach ((string field, string call) in buttons)
            {
                var button = Node<Button>(field, selector.transform, typeof(Image));
                Set(selector, field, button);
                Persist(button, selector, call);
            }
            return selector;
        }

        // ---------- the visit ----------

        /// <summary>A warm-up with levels: F2's "Level debug" shows the training's level and changes it, and "Generation
        /// target" loads the documents it edits. A microgame: "Legacy value console" shows the console's panels; an enemy
        /// champion's value is edited and applied, and the console of the restarted training shows it. "End training now"
        /// ends each. For an ordinary account F2 opens nothing, and the tools' own checks keep them closed.</summary>
        static bool VisitConsole()
        {
            if (!Tools.PlayTraining(Levelled, toResults: false)) return false;
            Flow.Press(KeyCode.F2);
            if (Object.FindObjectOfType<TrainingToolsHub>(true) == null)
            {
                var context = new TrainingToolContext { trainingParent = Object.FindObjectOfType<TrainingParent>(), trainingData = TrainingConfig.GetCurrentTrainingData() };
                Console.WriteLine($"[host] designer tools: closed for permission {PlayerDB.userData.permission} (F2 opens no tools hub; legacy console in the scene: " +
                                  $"{Object.FindObjectOfType<ConsoleManager>(true) != null}); the tools' checks: " +
                                  string.Join(" | ", new ITrainingTool[] { new LegacyConsoleTool(), new LevelDebugTool(), new GenerationTargetTool() }
                                      .Select(t => $"{t.Name}: {(t.IsAvailable(context, out string reason) ? "available" : reason)}")));
                return Tools.PlayToResults(Levelled) && Tools.BackToMenu();
            }
            Flow.Press(KeyCode.F2);
            return LevelDebug() && GenerationTarget() && EndTraining() && Tools.PlayTraining(TrainingKey.SKILL_DODGE, toResults: false) && LegacyConsole() && EndTraining();
        }

        static string _hubRows;

        /// <summary>F2, then a click on the hub's row of that name.</summary>
        static bool OpenTool(string name)
        {
            Flow.Press(KeyCode.F2);
            var hub = Object.FindObjectOfType<TrainingToolsHub>(true);
            if (hub == null || !hub.IsOpen) return Flow.Fail("F2 did not open the tools hub");
            UI.VisualElement root = hub.GetComponent<UI.UIDocument>().rootVisualElement;
            string rows = string.Join(" | ", Tools.Labels(root).Where(l => l != ""));
            if (rows != _hubRows) Console.WriteLine("[host] F2 tools hub: " + (_hubRows = rows));
            UI.Label entry = root.Query<UI.Label>().ToList().FirstOrDefault(l => l.text == name);
            if (entry == null) return Flow.Fail("no row " + name);
            Console.WriteLine($"[host] click \"{name}\"");
            UI.HostPanel.Click(entry.parent);
            Player.Frame();
            return true;
        }

        static bool EndTraining() =>
            OpenTool("End training now") && (Player.Until(() => Object.FindObjectOfType<ResultsCanvas>() != null, 10f) || Flow.Fail("the training did not end")) && Tools.BackToMenu();

        /// <summary>The console's panels; Save stays as the console leaves it; Apply restarts the training with the edit.</summary>
        static bool LegacyConsole()
        {
            ConsoleManager manager = OpenConsole();
            ConsoleInputField field = manager?.GetComponentsInChildren<ConsoleInputField>(true).FirstOrDefault(f => f.fieldName == "movementSpeed");
            if (field == null) return Flow.Fail("no movementSpeed field");
            Flow.Type(field.inputField, (field.value + 75f).ToString());
            Console.WriteLine($"[host] legacy console: {field.transform.parent.parent.name} movementSpeed {field.value} -> {field.inputField.text}; Save interactable " +
                              $"{Flow.Child(manager.gameObject, "SaveButton").GetComponent<Button>().interactable}; Apply");
            Flow.Click(Flow.Child(manager.gameObject, "ApplyButton"));
            if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f) || !Tools.ContinueToTraining(TrainingKey.SKILL_DODGE)) return false;
            Console.WriteLine("[host] legacy console: the restarted training's console:");
            manager = OpenConsole();
            if (manager == null) return false;
            manager.OnClose();
            return true;
        }

        static ConsoleManager OpenConsole()
        {
            if (!OpenTool("Legacy value console")) return null;
            var manager = Object.FindObjectOfType<ConsoleManager>(true);
            if (manager == null || !manager.IsOpen)
            {
                Flow.Fail("the legacy console did not open");
                return null;
            }
            ShowPanels(manager);
            return manager;
        }

        static void ShowPanels(ConsoleManager manager)
        {
            Console.WriteLine($"[host] legacy console open: \"{((Text)Get(manager, "title")).text}\", {((TMP_Text)Get(manager, "_firestoreModeText")).text.Replace('\n', ' ')}");
            foreach (GameObject panel in (List<GameObject>)Get(manager, "panels"))
                Console.WriteLine($"[host] legacy console panel \"{panel.name}\": " + string.Join(", ", panel.GetComponentsInChildren<ConsoleInputField>(true)
                    .Select(f => $"{((TMP_Text)Get(f, "title")).text.Trim()} {f.inputField.text}")));
        }

        /// <summary>"Level debug" shows the training's level; "Level down" saves the level below to the player's record
        /// and reloads the training there; reopened, "Save and reload" with the level typed back restores it.</summary>
        static bool LevelDebug()
        {
            string level = null;
            foreach (string button in new[] { "Level down", "Save and reload" })
            {
                if (!OpenTool("Level debug")) return false;
                var panel = Object.FindObjectOfType<LevelDebugPanel>(true);
                if (panel == null || !(bool)Get(panel, "_isOpen")) return Flow.Fail("the level debug panel did not open");
                UI.VisualElement root = panel.GetComponent<UI.UIDocument>().rootVisualElement;
                var field = root.Query<UI.TextField>().ToList().First(f => f.label == "Level");
                Console.WriteLine("[host] level debug: " + string.Join(" | ", Tools.Labels(root).Where(l => l != "").Take(2)) + "; fields: " +
                                  string.Join(", ", root.Query<UI.TextField>().ToList().Select(f => $"{f.label} {f.value}")));
                if (level == null) level = field.value;
                else field.value = level;
                Tools.ClickButton(root, t => t == button);
                if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f) || !Tools.ContinueToTraining(Levelled)) return false;
                TrainingConfigData data = TrainingConfig.GetCurrentTrainingData();
                Console.WriteLine($"[host] level debug: the reload plays {Levelled} level {data.level} (highest unlocked {data.highestUnlockedLevel}), " +
                                  $"targetSpeed {((AimWarmUpSO)data.levelSO).targetSpeed} from its level document");
            }
            return true;
        }

        /// <summary>"Generation target" loads level 10 and the infinite document (or proposes targets from levels 1-10);
        /// a target is edited and checked with the client's calculation; the upload stays as the build allows.</summary>
        static bool GenerationTarget()
        {
            if (!OpenTool("Generation target (levels 11+)")) return false;
            var editor = Object.FindObjectOfType<GenerationTargetEditor>(true);
            if (editor == null) return Flow.Fail("the generation target editor did not open");
            var status = (UI.Label)Get(editor, "_statusLabel");
            Player.Until(() => !(bool)Get(editor, "_busy") && status.text != "Loading…", 10f);
            Console.WriteLine($"[host] generation target: {((UI.Label)Get(editor, "_contextLabel")).text}; {status.text}");
            var rows = ((System.Collections.IEnumerable)Get(editor, "_rowViews")).Cast<object>().ToList();
            Console.WriteLine("[host] generation target rows (level 10 -> new target): " + string.Join(", ", rows.Select(v => (GenerationTargetRow)Get(v, "row"))
                .Select(r => $"{r.path} {r.level10} -> {r.target}")));
            if (rows.Count == 0) return Flow.Fail("no rows");
            var target = ((UI.TextField[])Get(rows[0], "fields"))[0];
            target.value = (((GenerationTargetRow)Get(rows[0], "row")).level10 * 3).ToString();
            Player.Frame();
            Console.WriteLine($"[host] generation target: {((GenerationTargetRow)Get(rows[0], "row")).path} target {target.value}: {status.text}; " +
                              $"upload enabled {((UI.Button)Get(editor, "_uploadButton")).enabledInHierarchy}");
            Flow.Press(KeyCode.Escape);
            return true;
        }
    }
}
