// Stand-in for the video helper package's controller: it stops the VideoPlayer on its GameObject, if any.
using UnityEngine;
using UnityEngine.Video;

namespace Unity.VideoHelper
{
    public class VideoController : MonoBehaviour
    {
        public void Stop()
        {
            var player = GetComponent<VideoPlayer>();
            if (player != null)
            {
                player.Stop();
            }
        }
    }
}
