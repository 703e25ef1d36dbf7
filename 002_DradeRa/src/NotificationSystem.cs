/*
 * Sets up notification delivery at startup and passes every navigation event to the registered
 * spawners. Initialize loads the tracked notification list and saves notification progress when
 * the history reports it is out of date. It then builds three spawners: one for popups queued per
 * path, one for tracked notifications, and a training watcher that fills the tracked spawner's
 * queue. Only the first two go into the spawner list, and the watcher acts through its own event
 * subscription. Scene loads and lobby tab openings become path strings handed to OnPathAccessed,
 * which asks each listed spawner to spawn for that path. QueuePopup called before Initialize drops
 * the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Central manager for the notification subsystem. Owns the path-based spawners and subscribes to
/// app navigation events so notifications fire when the user enters a matching path.
/// </summary>
public static class NotificationSystem
{
    private static readonly List<INotificationSpawner> _spawners = new List<INotificationSpawner>();
    private static bool _subscribed = false;

    private static PopupRouteSpawner _popupRouteSpawner;
    private static TrackedNotificationSpawner _trackedSpawner;
    private static TrainingBasedNotificationSpawner _trainingBasedSpawner;

    public static void Initialize()
    {
        Debug.Log(">>>NotificationSystem: Initializing...");
        var tracked = ResourcesFactory.Get<NotificationsSO>("Notifications").GetNotificationsData();

        if (!PlayerDB.userData.NotificationHistory.CheckNotificationsUpToDate(tracked))
        {
            PlayerDB.SaveUserNotificationsProgress();
        }

        _popupRouteSpawner = new PopupRouteSpawner();
        // The tracked spawner starts empty, and notifications reach it only when the training
        // watcher releases them after enough finished trainings.
        _trackedSpawner = new TrackedNotificationSpawner(new List<NotificationData>());
        _trainingBasedSpawner = new TrainingBasedNotificationSpawner(tracked, _trackedSpawner);

        _spawners.Add(_popupRouteSpawner);
        _spawners.Add(_trackedSpawner);

        // The flag keeps the handlers from being attached a second time if Initialize runs again,
        // which would otherwise call OnPathAccessed twice for each event.
        if (!_subscribed)
        {
            SubscribeToPaths();
            _subscribed = true;
        }

        Debug.Log($">>>{nameof(NotificationSystem)}: Ready with {tracked.Count} tracked notifications.");
    }

    private static void SubscribeToPaths()
    {
        SceneManager.sceneLoaded += (scene, _) => OnPathAccessed(scene.name);
        MainBodyManager.OnMainBodyOpened += () => OnPathAccessed("Lobby/Main");
        TrainingBodyManager.OnTrainingBodyOpened += () => OnPathAccessed("Lobby/Trainings");
        TestsBody.OnTestsBodyOpened += () => OnPathAccessed("Lobby/Tests");
        StatisticsBodyManager.OnStatisticsOpened += () => OnPathAccessed("Lobby/Statistics");
    }

    private static void OnPathAccessed(string path)
    {
        Debug.Log($">>> Accessed new path: {path}");
        foreach (var spawner in _spawners)
        {
            spawner.TrySpawnAtPath(path);
        }
    }

    public static void QueuePopup(PopUpCreationData popup, string path)
    {
        if (_popupRouteSpawner == null)
        {
            Debug.LogWarning($">>>NotificationSystem: not initialized, dropping popup queued for {path}");
            return;
        }
        _popupRouteSpawner.QueuePopup(popup, path);
    }
}
