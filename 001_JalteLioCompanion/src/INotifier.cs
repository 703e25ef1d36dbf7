/*
 * Shows notifications and raises Dismissed with the notification and a string.
 */
namespace JalteLio.Companion;

using System;
using JalteLio.Companion.Notifications;

internal interface INotifier {
    event Action<Notification, string>? Dismissed;
    void Show(Notification notification);
}
