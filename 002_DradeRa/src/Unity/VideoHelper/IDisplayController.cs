/*
 * Switches a display to fullscreen on a target RectTransform and back to normal.
 */
using UnityEngine;

namespace Unity.VideoHelper
{
    public interface IDisplayController
    {
        bool IsFullscreen { get; }
        void ToFullscreen(RectTransform target);
        void ToNormal();
    }
}
