// G15 in-app notifications: a tracked notification waits for its number of finished trainings, then opens its popup
// the next time the player reaches its place in the game, and its progress is kept in the player's history so it is
// not shown twice.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G15NotificationsTests
    {
        [Fact]
        public void NotificationOpensAfterItsTrainingsAtItsPlaceAndIsKept()
        {
            StartSignedIn();
            Wait(PlayerDB.LoadUserNotificationsProgress());
            var notifications = ScriptableObject.CreateInstance<NotificationsSO>();
            FactoryAsset("Notifications", notifications);
            var tipPrefab = FrameLoop.BuildAsset(() => Set(new GameObject("TipPopUp").AddComponent<PopupParent>(), "_buttons", new Button[0]).gameObject);
            Set(notifications, "_notificationPopUpsData", new List<NotificationData>
            {
                new NotificationData { notificationID = "TIP", notificationPath = "MainScene", numberOfTrainingsToTrigger = 2, prefab = tipPrefab },
            });
            FrameLoop.Build(() =>
            {
                Cursor();
                var popups = Add<PopupsManager>("PopUps");
                Add<Image>("Background", popups.transform);
            });
            FrameLoop.RegisterScene("MainScene", () => { });

            NotificationSystem.Initialize();
            var result = new ResultWU0Data();
            Wait(TrainingTracker.AddTraining(result));
            SceneManager.LoadScene("MainScene", LoadSceneMode.Additive);
            FrameLoop.Tick(0.02f);
            Assert.Null(PopupsManager.instance.currentPopup);

            Wait(TrainingTracker.AddTraining(result));
            SceneManager.LoadScene("MainScene", LoadSceneMode.Additive);
            FrameLoop.Tick(0.02f);
            Assert.Equal("TipPopUp", PopupsManager.instance.currentPopup.name);

            Wait(PlayerDB.LoadUserNotificationsProgress());
            var progress = PlayerDB.userData.NotificationHistory.GetNotificationProgress("TIP");
            Assert.Equal(1, progress.timesSpawned);
            Assert.Equal("MainScene", progress.pathSpawned);
        }
    }
}
