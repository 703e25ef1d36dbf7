// Stand-in for the video-site player plug-in: it keeps the video id and reaches no video service, so preparing the
// video only completes.
using System.Threading.Tasks;
using UnityEngine;

namespace YoutubePlayer
{
    public class InvidiousPlayer : MonoBehaviour
    {
        public string videoId;

        public Task PrepareVideoAsync()
        {
            Debug.Log($"[video stand-in] video {videoId} is not fetched (no video service here).");
            return Task.CompletedTask;
        }
    }
}
