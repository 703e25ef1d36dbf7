using Xunit;
using DradeRa.Runtime;
using Firebase.Firestore;
using UnityEngine;
using UnityEngine.UIElements;

namespace DradeRa.Tests.Jobs
{
    /// <summary>G19: the training designer console loads a training's level documents for the brain's Firestore-bound fields, and uploads an edit.</summary>
    [Collection("Game")]
    public class G19DesignerConsoleTests
    {
        [Fact]
        public void The_console_loads_the_current_trainings_levels_for_its_brains_fields_and_uploads_an_edit()
        {
            Scene.Fresh();
            FrameLoop.ResourcesFolder = Scene.GameResources();
            PlayerDB.userData = new UserData { permission = 99 };
            TrainingConfig.isEditingConfig = true;
            try
            {
                var current = new TrainingConfigData();                       // the running training (the first key; no definition here)
                TrainingConfig.SetTraining(current);
                TrainingKey key = current.trainingTitle.trainingKey;
                var brain = ScriptableObject.CreateInstance<global::DradeRa.DradeRa>();
                brain.valueOverrides.Add(new global::DradeRa.ValueOverride { moduleIndex = 0, fieldName = "speed", mode = global::DradeRa.ValueOverride.Mode.Firestore, firestoreKey = "speed" });

                string tag = "g19-" + Guid.NewGuid().ToString("N");                // the version tag the console works on
                PlayerPrefs.SetString("TrainingDesignerConsole_VersionTag", tag);
                string levels = "TrainingsUG_Dev/" + tag + "/Trainings/" + key + "/Training";
                FirebaseFirestore.DefaultInstance.Collection(levels).Document("1").SetAsync(new Dictionary<string, object> { ["Training"] = new Dictionary<string, object> { ["Movement"] = new Dictionary<string, object> { ["speed"] = 3.5 } } }).Wait();
                FirebaseFirestore.DefaultInstance.Collection(levels).Document("2").SetAsync(new Dictionary<string, object> { ["Training"] = new Dictionary<string, object> { ["Movement"] = new Dictionary<string, object> { ["speed"] = 4.0 } } }).Wait();

                TrainingDesignerConsole console = null;
                FrameLoop.Build(() =>
                {
                    var go = new GameObject("DesignerConsole");
                    go.AddComponent<UIDocument>();
                    console = go.AddComponent<TrainingDesignerConsole>();
                    console.brainOverride = brain;
                });
                console.Open();
                VisualElement root = console.GetComponent<UIDocument>().rootVisualElement;
                HostPanel.Click(root.Query<Button>().ToList().Single(b => b.text == "↓  Load"));

                Func<IEnumerable<string>> texts = () => root.Query<Label>().ToList().Select(l => l.text);
                Assert.True(Scene.TickUntil(() => texts().Any(t => t != null && t.StartsWith("✓"))), string.Join(" | ", texts().Where(t => t != null && (t.StartsWith("✕") || t.StartsWith("Loading")))));
                Assert.Contains("✓  2/10 levels", texts());
                TextField speed = root.Query<TextField>().ToList().First(f => f.value == "3.5");

                // The designer edits the level-1 value and uploads it.
                speed.value = "5";
                HostPanel.Click(root.Query<Button>().ToList().Single(b => b.text == "↑  Upload"));
                HostPanel.Click(root.Query<Button>().ToList().Single(b => b.text != null && b.text.StartsWith("↑  Upload ") && b.text.EndsWith(" fields")));
                DocumentReference level1 = FirebaseFirestore.DefaultInstance.Collection(levels).Document("1");
                Func<string> stored = () => ((Dictionary<string, object>)((Dictionary<string, object>)level1.GetSnapshotAsync().Result.ToDictionary()["Training"])["Movement"])["speed"].ToString();
                Assert.True(Scene.TickUntil(() => stored() == "5"), stored() + " | " + string.Join(" | ", texts().Where(t => t != null && (t.StartsWith("✕") || t.StartsWith("✓")))));
            }
            finally
            {
                TrainingConfig.isEditingConfig = false;
                FirestoreTrainingsCollections.RuntimeCollectionVersion = FirestoreTrainingsCollections.TRAININGS_LIVE_COLLECTION_VERSION;
                TrainingConfig.ClearTrainingList();
                PlayerDB.userData = null;
            }
        }
    }
}
