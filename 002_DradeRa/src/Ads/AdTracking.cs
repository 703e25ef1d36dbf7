/*
 * Collects timed ad impressions in memory and pushes them to Firestore in batches.
 * RegisterAdImpressionStart records when an ad element appears, and RegisterAdImpressionEnd turns
 * the elapsed time into an ImpressionData stored under the ad's id. PushImpressionsToFirebase
 * drains that store, writing one document per impression plus increments to per-ad totals. Enabled
 * stays false until LoadConfiguration reads a config document that turns it on, and callers check
 * Enabled before registering anything. All state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

namespace Ads
{
    public static class AdTracking
    {
        /// <summary>
        /// Interval kept when no config document exists; also passed as the fallback to the config
        /// read.
        /// </summary>
        private const float DEFAULT_SECONDS_BETWEEN_PUSH_TO_FIRESTORE = 10f;
        /// <summary>
        /// Pending impressions per ad id, filled by SaveImpression and emptied by
        /// PushImpressionsToFirebase.
        /// </summary>
        private static readonly Dictionary<string, List<ImpressionData>> _impressionsByAdId = new();
        public static float SecondsBetweenPushToFirestore { get; private set; } = DEFAULT_SECONDS_BETWEEN_PUSH_TO_FIRESTORE;
        public static bool Enabled { get; private set;} = false;
        
        /// <summary>
        /// Start time per showing element, keyed by the component instance, so two elements with
        /// the same id are timed separately.
        /// </summary>
        private static Dictionary<AdElement, DateTime> _activeAdsTimings = new();

        /// <summary>
        /// Loads the config values of the ad impression tracking system.
        /// </summary>
        public static async Task LoadConfiguration()
        {
            try
            {
                var firestore = FirebaseFirestore.DefaultInstance;
                // If AdTracking/FeatureConfig is absent, the defaults stay: a 10 second interval
                // and tracking off.
                var documentSnapshot = await firestore.Collection("AdTracking").Document("FeatureConfig").GetSnapshotAsync();
                if(!documentSnapshot.Exists)
                    return;

                SecondsBetweenPushToFirestore = FSConverter.ToFloat("secondsBetweenPushToFirestore", documentSnapshot.ToDictionary(), DEFAULT_SECONDS_BETWEEN_PUSH_TO_FIRESTORE);
                Enabled = FSConverter.ToBool("enabled", documentSnapshot.ToDictionary(), false);
                
                Debug.Log($">>>AdTracking: Configuration loaded. SecondsBetweenPush loaded = {SecondsBetweenPushToFirestore}");
            }
            catch (Exception e)
            {
                // Any failure, network included, is only logged and leaves the earlier values in
                // place.
                Debug.LogError(">>>There was an error loading ad tracking configuration. " + e.Message + " || " + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Pushes the recorded ad impressions to firebase for storage and adds them to each ad's totals.
        /// The pending impressions are taken out before the writes start.
        /// </summary>
        public static async Task PushImpressionsToFirebase()
        {
            FirebaseFirestore firestore = FirebaseFirestore.DefaultInstance;
            // Copying and clearing before the first await lets impressions recorded during the
            // writes start a fresh list instead of being pushed twice or dropped.
            Dictionary<string, List<ImpressionData>> temporaryDictionary = new(_impressionsByAdId);
            _impressionsByAdId.Clear();

            try
            {
                // Keys are copied because entries are removed from temporaryDictionary inside the
                // loop.
                foreach (string adId in new List<string>(temporaryDictionary.Keys))
                {
                    int impressionsAdded = 0;
                    float newImpressionsDuration = 0;
                    foreach (var impression in temporaryDictionary[adId])
                    {
                        var impressionDocument = firestore.Collection("AdTracking").Document(adId).Collection("Impressions").Document();
                        var impressionProperties = new Dictionary<string, System.Object>();
                        impression.Serialize(impressionProperties);
                        // Writes are awaited one at a time; the first exception ends the whole
                        // loop and jumps to the catch.
                        await impressionDocument.SetAsync(impressionProperties);
                        impressionsAdded++;
                        newImpressionsDuration += impression.duration;
                        
                        Debug.Log(">>>Saved impression data for " + adId);
                    }

                    var adDataDocument = firestore.Collection("AdTracking").Document(adId);
                    var adDataData = new Dictionary<string, object>
                    {
                        { "totalImpressions", FieldValue.Increment(impressionsAdded) },
                        { "totalDuration", FieldValue.Increment(newImpressionsDuration) }
                    };
                    // MergeAll with Increment adds to the stored totals and creates the fields if
                    // missing; e.g. impressions of 2.5, 4 and 1.5 seconds add 3 to
                    // totalImpressions and 8 to totalDuration.
                    await adDataDocument.SetAsync(adDataData, SetOptions.MergeAll);
                    // Removing the ad marks it done, so the catch below does not queue it again.
                    temporaryDictionary.Remove(adId);

                    Debug.Log($">>>Pushed adId statistics {adId}: ImpressionsAdded: {impressionsAdded}. TotalDurationAdded: {newImpressionsDuration}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError(">>>There was a problem saving Ads Data to firebase. Message: " + e.Message + " | " + e.StackTrace);
                // Impressions of ads whose totals were not pushed go back into the pending list.
                foreach (var pair in temporaryDictionary)
                {
                    // Restored impressions are appended after any recorded for the same ad since
                    // the clear.
                    if (_impressionsByAdId.TryGetValue(pair.Key, out var pending))
                        pending.AddRange(pair.Value);
                    else
                        _impressionsByAdId.Add(pair.Key, pair.Value);
                }
            }
        }

        private static void SaveImpression(AdElement adElement, string userId, bool isPremium, float impressionDuration)
        {
            // Timestamp is the UTC end time in the round-trip "o" format.
            var impressionData = new ImpressionData(adElement.Id, userId, isPremium, impressionDuration, DateTime.UtcNow.ToString("o"));

            if (_impressionsByAdId.TryGetValue(adElement.Id, out var impressions))
            {
                impressions.Add(impressionData);
            }
            else
            {
                _impressionsByAdId.Add(adElement.Id, new List<ImpressionData> { impressionData });
            }
        }

        public static void RegisterAdImpressionStart(AdElement ad)
        {
            // TryAdd keeps the first start time if an ad is registered twice without an end.
            _activeAdsTimings.TryAdd(ad, DateTime.UtcNow);
        }

        public static void RegisterAdImpressionEnd(AdElement ad)
        {
            if (!_activeAdsTimings.ContainsKey(ad))
            {
                // An end with no matching start records nothing.
                Debug.LogError(">>> AdTracking: RegisterAdImpressionEnd called for an ad that was not tracked.");
                return;
            }
            // E.g. a start at 12:00:00.0 and an end at 12:00:07.5 give 7.5 seconds.
            TimeSpan adDuration = DateTime.UtcNow - _activeAdsTimings[ad];
            _activeAdsTimings.Remove(ad);

            // User key and subscription status are read when the impression ends, not when it
            // starts.
            SaveImpression(ad, PlayerDB.PLAYER_KEY, SubscriptionHandler.HasValidSubscription(), (float)adDuration.TotalSeconds);
        }

        private class ImpressionData : IFSSerializable
        {
            public string AdID = "";
            public string userID = "";
            public float duration;
            public string timestamp = "";
            public bool isPremium;

            public ImpressionData(string adID, string userId, bool isPremium, float duration, string timestamp)
            {
                AdID = adID;
                userID = userId;
                this.duration = duration;
                this.timestamp = timestamp;
                this.isPremium = isPremium;
            }

            public void Serialize(Dictionary<string, System.Object> fs)
            {
                // AdID is not written; the ad id appears in the document path instead.
                fs.Add("timestamp", timestamp.ToString());
                fs.Add("duration", duration);
                fs.Add("userId", userID);
                fs.Add("isPremium", isPremium);
            }

            public void Deserialize(Dictionary<string, System.Object> fs)
            {
            }
        }
    }
}
