using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns popups queued for a future path. When a path is accessed,
/// open the matching popups in push order and clear the queue.
/// </summary>
public class PopupRouteSpawner : INotificationSpawner
{
    private readonly Dictionary<string, List<PopUpCreationData>> _popupsByPath =
        new Dictionary<string, List<PopUpCreationData>>();

    /// <summary>
    /// Multiple popups for the same path accumulate and open together on the next access.
    /// </summary>
    public void QueuePopup(PopUpCreationData popup, string path)
    {
        if (!_popupsByPath.ContainsKey(path))
        {
            _popupsByPath[path] = new List<PopUpCreationData>();
        }
        _popupsByPath[path].Add(popup);
    }

    /// <summary>
    /// A path with no entry is a no-op; each popup opens once, then the list is emptied but the key
    /// is kept.
    /// </summary>
    public void TrySpawnAtPath(string path)
    {
        if (!_popupsByPath.TryGetValue(path, out var popupsToOpen))
        {
            return;
        }

        // Opening order sets OpenedOrder, so among equal priorities the last popup queued here
        // ends up on top.
        foreach (var popup in popupsToOpen)
        {
            PopupsManager.instance.OpenPopUp(popup);
        }

        _popupsByPath[path].Clear();
    }
}
