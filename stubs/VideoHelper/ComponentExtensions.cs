// Stand-in for the video helper package's component extension: shows or hides a component's GameObject.
using UnityEngine;

namespace Unity.VideoHelper
{
    public static class ComponentExtensions
    {
        public static void SetGameObjectActive(this Component component, bool active)
        {
            component.gameObject.SetActive(active);
        }
    }
}
