// Stand-in for the video helper package's presenter: the references its scene wires (loading indicator, screen,
// full-screen toggle image and its two sprites); it draws nothing itself.
using UnityEngine;
using UnityEngine.UI;

namespace Unity.VideoHelper
{
    public class VideoPresenter : MonoBehaviour
    {
        public RectTransform LoadingIndicator;
        public RectTransform Screen;
        public Image NormalFullscreen;
        public Sprite Normal;
        public Sprite Fullscreen;
    }
}
