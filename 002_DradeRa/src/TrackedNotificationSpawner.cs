/*
 * Holds notifications released for display and shows them when their path is visited.
 * TrySpawnAtPath takes the first queued entry whose path matches and shows it with the
 * notification's priority, either as a paywall popup or as its own prefab. It then records the
 * spawn in the user's notification history, saves it, and drops the entry from the queue. At most
 * one notification spawns per path access, so any others for the same path wait for later visits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Spawns notifications that are tracked in NotificationsHistory. Owns a queue of pending notifications
/// and spawns the first one queued for the accessed path.
/// </summary>
public class TrackedNotificationSpawner : INotificationSpawner
{
    private readonly List<NotificationData> _notificationQueue;

    public TrackedNotificationSpawner(List<NotificationData> initialQueue)
    {
        // The list is copied, so later changes to the caller's list do not reach this queue.
        _notificationQueue = new List<NotificationData>(initialQueue);
    }

    public void TrySpawnAtPath(string path)
    {
        var notificationData = _notificationQueue.FirstOrDefault(n => n.notificationPath == path);
        if (notificationData == null)
        {
            return;
        }

        SpawnNotification(notificationData);
        _notificationQueue.Remove(notificationData);
    }

    private void SpawnNotification(NotificationData notificationData)
    {
        Debug.Log($">>>NotificationSystem: Spawning notification: {notificationData.notificationID}!");

        var priority = new PopUpPriority { Priority = notificationData.priority };

        if (notificationData.OpensPaywall)
        {
            //opens a paywall popup
            GetPremiumPopUpGenerator.instance.OpenGetPremiumPopUp(PaywallSource.notification, null, priority);
        }
        else
        {
            //opens a vanilla popup
            PopupsManager.instance.OpenPopUp(notificationData.prefab, priority);
        }

        // The first spawn creates and stores a progress record, and later spawns update the
        // existing one, so timesSpawned counts every spawn.
        var progress = PlayerDB.userData.NotificationHistory.GetNotificationProgress(notificationData.notificationID);
        if (progress == null)
        {
            progress = new UserNotificationProgress { notificationID = notificationData.notificationID };
            PlayerDB.userData.NotificationHistory.SetNotificationProgress(progress);
        }
        progress.lastTimeSpawnedTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
        progress.timesSpawned++;
        progress.pathSpawned = notificationData.notificationPath;

        PlayerDB.SaveUserNotificationsProgress();
    }

    public void QueueNotification(NotificationData notificationData)
    {
        _notificationQueue.Add(notificationData);
    }
}
