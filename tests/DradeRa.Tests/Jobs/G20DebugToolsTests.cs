using Xunit;
using DebugTools.ToolsHub;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Tests.Jobs
{
    /// <summary>G20: the tools hub a training spawns for permission-99 accounts, and the debug panels overlay.</summary>
    [Collection("Game")]
    public class G20DebugToolsTests
    {
        /// <summary>A training that only keeps its state, for the hub to pause and end.</summary>
        class StillTraining : TrainingParent
        {
            public TrainingState State => cvv;
            protected override void InitializeHUD() { }
            protected override void InitializeResultData() { }
            protected override void SetTrainingProperties(TrainingParentSO trainingParentSo) { }
            protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo) { }
            protected override void UpdateStartState() { }
            protected override void UpdateTrainingState() { }
            protected override void UpdateEndState() { }
        }

        [Fact]
        public void F2_opens_the_tools_hub_over_a_paused_training_and_a_tool_acts_on_it()
        {
            Scene.Fresh();
            PlayerDB.userData = new UserData { permission = 99 };
            try
            {
                FrameLoop.RegisterResource("Tools/TrainingToolsHubPanel", ScriptableObject.CreateInstance<PanelSettings>());
                StillTraining training = FrameLoop.BuildAsset(() => new GameObject("Training").AddComponent<StillTraining>());
                TrainingToolsHub hub = null;
                FrameLoop.Build(() => hub = TrainingToolsHub.Spawn(training));
                Assert.NotNull(hub);

                FrameLoop.KeyDown(KeyCode.F2);
                FrameLoop.Tick(0.02f);
                FrameLoop.KeyUp(KeyCode.F2);
                Assert.True(hub.IsOpen);
                Assert.Equal(0f, Time.timeScale);

                VisualElement root = hub.GetComponent<UIDocument>().rootVisualElement;
                var labels = root.Query<Label>().ToList().Select(l => l.text).ToList();
                string[] tools = { "Legacy value console", "Designer console", "Generation target (levels 11+)", "Training tags", "Level debug", "End training now" };
                Assert.Equal(tools, labels.Where(tools.Contains));
                Assert.Contains("This training has no Brain", labels);

                VisualElement end = root.Query<Label>().ToList().Single(l => l.text == "End training now").parent;
                HostPanel.Click(end);
                Assert.False(hub.IsOpen);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(TrainingParent.TrainingState.End, training.State);
            }
            finally
            {
                Time.timeScale = 1f;
                PlayerDB.userData = null;
            }
        }

        [Fact]
        public void Debug_panels_stay_only_for_permission_99_and_open_one_at_a_time()
        {
            Scene.Fresh();
            PlayerDB.userData = new UserData { permission = 1 };
            GameObject denied = null;
            FrameLoop.Build(() => denied = Overlay());
            FrameLoop.Tick(0.02f);
            Assert.True(denied == null);

            PlayerDB.userData = new UserData { permission = 99 };
            GameObject overlay = null;
            FrameLoop.Build(() => overlay = Overlay());
            var manager = overlay.GetComponent<DebugPanelsManager>();
            var panels = overlay.GetComponentsInChildren<DebugPanel>(true);
            Assert.All(panels, p => Assert.False(p.gameObject.activeSelf));

            FrameLoop.KeyDown(KeyCode.F9);
            FrameLoop.KeyDown(KeyCode.F11);
            FrameLoop.Tick(0.02f);
            Assert.Equal(0.9f, overlay.GetComponent<CanvasGroup>().alpha);

            manager.OpenPanel("Waves");
            manager.OpenPanel("Routines");
            Assert.Equal(new[] { false, true }, panels.Select(p => p.gameObject.activeSelf));
            manager.OpenPanel("Routines");
            Assert.All(panels, p => Assert.False(p.gameObject.activeSelf));
            PlayerDB.userData = null;
        }

        static GameObject Overlay()
        {
            var overlay = new GameObject("DebugPanels", typeof(CanvasGroup));
            foreach (string name in new[] { "Waves", "Routines" })
            {
                var panel = new GameObject(name);
                panel.transform.SetParent(overlay.transform);
                panel.AddComponent<DebugPanel>().With("_panelName", name);
            }
            overlay.AddComponent<DebugPanelsManager>();
            return overlay;
        }
    }
}
