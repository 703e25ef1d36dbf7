using System.Collections;
using UnityEngine;

namespace Ads
{
    public class AdTrackingSaver : MonoBehaviour
    {
        /// <summary>
        /// Starts the coroutine that saves ad data to firebase from time to time.
        /// </summary>
        public void OnEnable()
        {
            // The flag is read once, when the saver is enabled. If tracking is switched on later,
            // pushing only begins after the next enable.
            if (!AdTracking.Enabled) return;
            
            Debug.Log($">>>AdTrackingSaver: Tracking impressions periodically every {AdTracking.SecondsBetweenPushToFirestore} seconds.");
            StartCoroutine(SaveAdImpressionsPeriodically());
        }

        /// <summary>
        /// When the saver is disabled, the periodic saving of the impression data is stopped and the remaining data
        /// is pushed to firebase.
        /// </summary>
        private void OnDisable()
        {
            if (!AdTracking.Enabled) return;
            // Stopped first so the last push does not overlap a periodic one. The pending data is
            // then flushed.
            StopAllCoroutines();
            AdTracking.PushImpressionsToFirebase();
        }

        /// <summary>
        /// Pushes ad data to firestore after each configured delay.
        /// </summary>
        private IEnumerator SaveAdImpressionsPeriodically()
        {
            while (true)
            {
                // The interval is read on every loop, so a changed config applies from the next
                // wait.
                yield return new WaitForSeconds(AdTracking.SecondsBetweenPushToFirestore);
                // The task is not awaited, so the loop carries on while the writes run.
                AdTracking.PushImpressionsToFirebase();
            }
        }
    }
}
