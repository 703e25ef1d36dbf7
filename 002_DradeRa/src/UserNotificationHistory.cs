using System.Collections.Generic;

/// <summary>
/// One tracked notification's progress for the player.
/// </summary>
public class UserNotificationProgress : IFSSerializable
{
    public string notificationID = "";
    public int trainingsDoneBeforeTracking;
    public int timesSpawned;
    public long lastTimeSpawnedTimestamp;
    public string pathSpawned = "";

    public bool HasSpawned => timesSpawned > 0;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs["trainingsDoneBeforeTracking"] = trainingsDoneBeforeTracking;
        fs["timesSpawned"] = timesSpawned;
        fs["lastTimeSpawnedTimestamp"] = lastTimeSpawnedTimestamp;
        fs["pathSpawned"] = pathSpawned;
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        trainingsDoneBeforeTracking = FSConverter.ToInt("trainingsDoneBeforeTracking", fs, 0, false);
        timesSpawned = FSConverter.ToInt("timesSpawned", fs, 0, false);
        lastTimeSpawnedTimestamp = FSConverter.ToLong("lastTimeSpawnedTimestamp", fs, 0, false);
        pathSpawned = FSConverter.ToString("pathSpawned", fs, "", false);
    }
}

/// <summary>
/// The player's progress on every tracked notification, stored as the document
/// "v3_Users/{key}/Notifications/NotificationsHistory" with one map per notification id.
/// </summary>
public class UserNotificationHistory : IFSSerializable
{
    private readonly Dictionary<string, UserNotificationProgress> _progress = new Dictionary<string, UserNotificationProgress>();

    /// <summary>Null when the notification has no progress yet.</summary>
    public UserNotificationProgress GetNotificationProgress(string notificationID) =>
        _progress.TryGetValue(notificationID, out UserNotificationProgress progress) ? progress : null;

    public void SetNotificationProgress(UserNotificationProgress progress)
    {
        _progress[progress.notificationID] = progress;
    }

    /// <summary>
    /// Adds an entry for every tracked notification that has none, counting from the trainings
    /// done so far. False when any entry was added, i.e. the history needs saving.
    /// </summary>
    public bool CheckNotificationsUpToDate(List<NotificationData> tracked)
    {
        bool upToDate = true;
        foreach (NotificationData notification in tracked)
        {
            if (_progress.ContainsKey(notification.notificationID))
                continue;

            SetNotificationProgress(new UserNotificationProgress
            {
                notificationID = notification.notificationID,
                trainingsDoneBeforeTracking = TrainingTracker.TotalUserTrainings,
            });
            upToDate = false;
        }
        return upToDate;
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        foreach (UserNotificationProgress progress in _progress.Values)
        {
            Dictionary<string, object> progressFs = new Dictionary<string, object>();
            progress.Serialize(progressFs);
            fs[progress.notificationID] = progressFs;
        }
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        _progress.Clear();
        foreach (KeyValuePair<string, object> entry in fs)
        {
            if (!(entry.Value is Dictionary<string, object> progressFs))
                continue;

            UserNotificationProgress progress = new UserNotificationProgress { notificationID = entry.Key };
            progress.Deserialize(progressFs);
            _progress[entry.Key] = progress;
        }
    }
}
