/*
 * Asset that holds the list of notification popup data entries edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/NotificationsData", fileName = "NotificationsData")]
public class NotificationsSO : ScriptableObject
{
    [SerializeField]
    private List<NotificationData> _notificationPopUpsData;

    public List<NotificationData> GetNotificationsData()
    {
        // Returns a new list, so adding or removing entries leaves the asset's own list untouched.
        return new List<NotificationData>(_notificationPopUpsData);
    }
}
