using UnityEngine;

namespace DradeRa.Runtime.UI.Controls
{
    /// <summary>
    /// Tags a spawned settings control so it can be destroyed.
    /// </summary>
    internal class UserSettingSpawned : MonoBehaviour { }
}
