using Xunit;
using Firebase.Firestore;
using UnityEngine;
using UnityEngine.UI;

namespace DradeRa.Tests.Jobs
{
    /// <summary>G22: a screen tutorial asked for before the main scene runs its screens as pop-ups, and its completion is saved for the player.</summary>
    [Collection("Game")]
    public class G22TutorialsTests
    {
        [Fact]
        public void A_pending_screen_tutorial_runs_its_popups_and_is_saved_done()
        {
            Scene.Fresh();
            PlayerDB.PLAYER_KEY = "g22-" + Guid.NewGuid().ToString("N");
            TutorialManager.screenTutorialsState = new bool[8];
            TutorialManager.trainingTutorialsState = new bool[88];

            GameObject popup = FrameLoop.BuildAsset(() => new GameObject("TutorialPopup", typeof(RectTransform)).AddComponent<PopupParent>().gameObject);
            var tutorial = ScriptableObject.CreateInstance<Tutorial>();
            tutorial.type = TutorialType.Statistics;
            tutorial.screens = new[]
            {
                new TutorialInfo { popUpPrefab = popup, headerKey = "H1", bodyKey = "B1", skipsOnClick = false },
                new TutorialInfo { popUpPrefab = popup, headerKey = "H2", bodyKey = "B2", skipsOnClick = false },
            };

            // The request is carried over the scene load (as TutorialRoutinesListener does); the main scene's manager runs it.
            TutorialTriggerData.Set(TutorialType.Statistics);
            FrameLoop.Build(() =>
            {
                CursorController cursor = FrameLoop.BuildAsset(() => new GameObject("Cursor", typeof(RectTransform)).AddComponent<CursorController>());
                CursorController.instance = cursor.With("_image", cursor.GetComponent<Image>()).With("_outline", cursor.gameObject.AddComponent<Image>());
                var popups = new GameObject("Popups", typeof(RectTransform));
                new GameObject("Background", typeof(RectTransform), typeof(Image)).transform.SetParent(popups.transform);
                popups.AddComponent<PopupsManager>();
                new GameObject("Header").AddComponent<LobbyHeaderController>().With("_videoguideObjectsToDisable", new GameObject[0]).bodyToggles = new MenuItemToggle[0];
                new GameObject("Tutorials").AddComponent<TutorialManager>().tutorials = new[] { tutorial };
            });
            FrameLoop.Tick(0.02f);

            Assert.True(TutorialManager.IsInTutorial());
            Assert.False(TutorialTriggerData.ShouldTriggerTutorial);
            PopupParent first = PopupsManager.instance.currentPopup;
            Assert.Same(first, tutorial.GetCurrentTutorialPopup());

            // Closing a screen's pop-up opens the next; closing the last ends the tutorial.
            PopupsManager.instance.Close();
            FrameLoop.Tick(0.02f);
            Assert.NotSame(first, PopupsManager.instance.currentPopup);
            Assert.NotNull(PopupsManager.instance.currentPopup);
            PopupsManager.instance.Close();
            FrameLoop.Tick(0.02f);
            Assert.False(TutorialManager.IsInTutorial());
            Assert.True(tutorial.FirstTimeDone);
            Assert.Null(PopupsManager.instance.currentPopup);

            // Saved for the player: a new session loads it done.
            DocumentReference saved = FirebaseFirestore.DefaultInstance.Collection("v3_Tutorials").Document(PlayerDB.PLAYER_KEY);
            Assert.True(Scene.TickUntil(() => saved.GetSnapshotAsync().Result.Exists));
            TutorialManager.screenTutorialsState = new bool[8];
            Task load = PlayerDB.LoadUserTutorials();
            Assert.True(Scene.TickUntil(() => load.IsCompleted));
            Assert.True(TutorialManager.IsTutorialDone(TutorialType.Statistics));
            Assert.False(TutorialManager.IsTutorialDone(TutorialType.Intro));
        }
    }
}
