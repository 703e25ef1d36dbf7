/*
 * After each finished training, checks every notification still pending and hands those whose
 * training threshold is met to the tracked spawner's queue. Released entries are removed from its
 * own list, so each is released at most once per instance. The threshold counts only the trainings
 * done since tracking began for that notification. Paywall notifications are held back while the
 * user has a valid subscription, but they stay pending for later checks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Watches TrainingTracker.OnFinishedTraining and promotes any pending notification whose progress
/// threshold has been reached from the training history into TrackedNotificationSpawner's queue.
/// </summary>
public class TrainingBasedNotificationSpawner
{
    private readonly List<NotificationData> _pendingNotifications;
    private readonly TrackedNotificationSpawner _trackedSpawner;

    public TrainingBasedNotificationSpawner(
        List<NotificationData> allNotifications,
        TrackedNotificationSpawner trackedSpawner)
    {
        _trackedSpawner = trackedSpawner;
        _pendingNotifications = new List<NotificationData>(allNotifications);

        // Removing before adding keeps this handler subscribed once. The handler belongs to this
        // instance, so a new instance still adds its own.
        TrainingTracker.OnFinishedTraining -= CheckNotificationsToSpawn;
        TrainingTracker.OnFinishedTraining += CheckNotificationsToSpawn;
    }

    private void CheckNotificationsToSpawn()
    {
        var notificationsToRelease = new List<NotificationData>();

        foreach (var notificationData in _pendingNotifications)
        {
            if (!ShouldNotificationSpawn(notificationData))
            {
                continue;
            }

            _trackedSpawner.QueueNotification(notificationData);
            notificationsToRelease.Add(notificationData);
            Debug.Log("[TrainingSpawner] Queued notification: " + notificationData.notificationID);
        }

        // Released entries are removed in a second loop because removing items from a list while a
        // foreach iterates over it throws.
        foreach (var notificationData in notificationsToRelease)
        {
            _pendingNotifications.Remove(notificationData);
        }
    }

    private bool ShouldNotificationSpawn(NotificationData notificationData)
    {
        if (notificationData.OpensPaywall && SubscriptionHandler.HasValidSubscription())
        {
            return false;
        }

        var progress = PlayerDB.userData.NotificationHistory.GetNotificationProgress(notificationData.notificationID);
        // Example: 12 total trainings with 4 done before tracking gives a progress of 8. That
        // fires a notification needing 8 but not one needing 9, and only if it has not spawned
        // before.
        var userProgress = TrainingTracker.TotalUserTrainings - progress.trainingsDoneBeforeTracking;

        Debug.Log(
            $">>>Notification with ID: {notificationData.notificationID}. Has Spawned already: {progress.HasSpawned}. Current Trainings: {TrainingTracker.TotalUserTrainings}. Trainings done before Tracking: {progress.trainingsDoneBeforeTracking}. Trainings Progress: {userProgress}");

        return userProgress >= notificationData.numberOfTrainingsToTrigger && !progress.HasSpawned;
    }
}
