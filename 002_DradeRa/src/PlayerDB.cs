using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Firebase.Auth;
using Firebase.Firestore;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

public static class PlayerDB
{
    public static string PLAYER_KEY = "";
    public static UserData userData;
    public delegate void OnChangedUserDataDelegate();

    public static event OnChangedUserDataDelegate OnChangedUserData;

    public static ResultSubmitResponse LastResultSubmitResponse { get; private set; }

    // Challenges
    public static List<ChallengeClass> achievements = new List<ChallengeClass>();
    public static List<ChallengeClass> dailyMissions = new List<ChallengeClass>();
    public static List<ChallengeClass> ugRewards = new List<ChallengeClass>();

    private static string _pathTeamParent = "";

    public class LoadUserDataResultData
    {
        public readonly Exception Exception;
        public readonly ResultType Result;

        public LoadUserDataResultData(ResultType result, Exception exception = null)
        {
            Result = result;
            Exception = exception;
        }

        public enum ResultType
        {
            Success = 0,
            NotFound = 1,
            Error = 2,
        }
    }

    /// Returns the current signed-in user's Firebase ID token, or null if the user isn't
    /// signed in or the token could not be obtained.
    public static async Task<string> GetFirebaseIdTokenAsync(bool forceRefresh = false)
    {
        FirebaseUser user = FirebaseAuth.DefaultInstance.CurrentUser;
        if (user == null)
        {
            Debug.LogError("Not logged in: FirebaseAuth.CurrentUser is null.");
            return null;
        }

        Task<string> tokenTask = user.TokenAsync(forceRefresh);

        while (!tokenTask.IsCompleted)
            await Task.Yield();

        if (tokenTask.Exception != null)
        {
            Debug.LogError("Failed to get Firebase ID token: " + tokenTask.Exception);
            return null;
        }

        return tokenTask.Result;
    }

    public static void Logout()
    {
        FirebaseAuth.DefaultInstance.SignOut();
        PlayerPrefs.SetInt("remember", 0);
        PLAYER_KEY = "";
        userData = null;
        achievements.Clear();
        dailyMissions.Clear();
        DailyMission.currentDays = -1;
        ugRewards.Clear();
        CustomDB.UseBackend(new LocalCustomSaveStateBackend());
        BillingService.ResetSessionState();
        ResultSubmitQueue.Reset();
        LastResultSubmitResponse = null;
    }

    /// <summary>
    /// Loads champions from Firestore Data Base
    /// </summary>
    /// <returns></returns>
    public static async Task<List<ChampionSO>> LoadChampionsSO()
    {
        List<ChampionSO> results = new List<ChampionSO>();

        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            QuerySnapshot querySnapshot = await db.Collection("Champions")
                                                    .GetSnapshotAsync();
            int documents = querySnapshot.Count;

            ChampionSO tempChampion = new ChampionSO();
            for (int i = 0; i < documents; i++)
            {
                try
                {
                    tempChampion.Deserialize(querySnapshot[i].ToDictionary());
                    ChampionSO cloneChampion = tempChampion.Clone();
                    results.Add(cloneChampion);
                }
                catch (Exception ex)
                {
                    Debug.LogError($">>> LoadChampionsSO: skipping doc '{querySnapshot[i].Id}': " + ex.Message);
                }
                
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(">>> LoadActors: " + ex.Message);
        }
        
        return results;
    }

    public static async Task SaveChampionSO(ChampionSO championSO, string collection, bool test)
    {
        if (championSO == null)
        {
            Debug.LogError(">>> SaveChampionSO: championSO is NULL.");
            return;
        }

        if (userData.permission == 0)
        {
            Debug.LogError(">>> SaveChampionSO: worng permission");
            return;
        }


        try
        {
            Dictionary<string, object> fs = new Dictionary<string, object>();
            championSO.Serialize(fs);

            ChampionLogSerialization(championSO.keyName.ToString(), fs, collection);

            if (!test)
            {
                await FirebaseFirestore.DefaultInstance.Collection(collection).Document(championSO.keyName.ToString()).SetAsync(fs);
                Debug.Log(">>> Saving champion: " + championSO.keyName + " at path: " + collection);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(">>> SaveChampionSO: " + ex.Message);
        }
    }

    /// <summary>
    /// Update the releaseStage field of a Champion doc.
    /// Use to promote or demote a champion (e.g. dev -> alpha, alpha -> beta, any -> dev).
    /// test == true skips the write and only logs.
    /// </summary>
    public static async Task PromoteChampion(ChampionKey championKey, ReleaseStage stage, bool test)
    {
        ChampionSO championSO = ChampionManager.GetChampion(championKey.ToString());
        if (championSO == null)
        {
            Debug.LogError($">>> PromoteChampion: '{championKey}' not found in loaded champions.");
            return;
        }

        championSO.releaseStage = stage;
        await SaveChampionSO(championSO, "Champions", test);
    }

    /// <summary>
    /// Loads users save progress in Firestore Data Base
    /// </summary>
    /// <returns></returns>
    public static async Task LoadUserTutorials()
    {
        int numberOfScreens = 8;
        int numberOfTrainings = 88;

        bool[] screenTutorialsResult    = new bool[numberOfScreens];
        bool[] trainingTutorialsResult  = new bool[numberOfTrainings];

        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            DocumentReference docRef = db.Collection("v3_Tutorials").Document(PLAYER_KEY);
            DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();

            if (docSnap.Exists)
            {
                string trainingKey;
                Dictionary<string, object> fs = docSnap.ToDictionary();

                for(int i = 0;  i < numberOfScreens; i++)
                {
                    trainingKey = ((TutorialType)i).ToString();
                    
                    if (fs.ContainsKey(trainingKey))
                    {
                        screenTutorialsResult[i] = ToBool(fs[trainingKey]);
                    }
                }

                for (int i = 0; i < numberOfTrainings; i++)
                {
                    string _trainingKey = ((TrainingKey)i).ToString();
                    
                    if (fs.ContainsKey(_trainingKey) && (EasingUtil.IsSurvival((TrainingKey)i)==false))
                    {
                        trainingTutorialsResult[i] = ToBool(fs[_trainingKey]);
                    }
                }

            }
            else
            {
                Debug.Log(">>>LoadUserTutorials: Document doesnt exist. Setting default values.");
            }          
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadUserTutorials: " + e.Message);
        }

        TutorialManager.screenTutorialsState = screenTutorialsResult;
        TutorialManager.trainingTutorialsState = trainingTutorialsResult;
    }

    /// <summary>
    /// saves in Firestore Users Data Base
    /// </summary>
    /// <returns></returns>
    public static async Task SaveUserTutorials()
    {
        try
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();

            // Add Scene Tutorials
            bool[] screenTutorialsState = TutorialManager.screenTutorialsState;
            for (int i = 0; i < screenTutorialsState.Length; i++)
            {
                saveData.Add(((TutorialType)i).ToString(), screenTutorialsState[i]);
            }

            // Add Training Tutorials
            for (int i = 0; i < TutorialManager.trainingTutorialsState.Length; i++)
            {
                TrainingKey trainingKey = (TrainingKey)i;
                
                // Survival trainings are not saved.
                if (EasingUtil.IsSurvival(trainingKey) == false)
                {
                    bool tutorialState = TutorialManager.trainingTutorialsState[i];

                    saveData.Add(trainingKey.ToString(), tutorialState);
                }
            }

            await FirebaseFirestore.DefaultInstance.Collection("v3_Tutorials").Document(PLAYER_KEY).SetAsync(saveData);
            await UpdateChallenges(ChallengeActivator.Tutorial, screenTutorialsState);
        }
        catch (Exception e)
        {
            Debug.LogError(">>> SaveUserTutorials: " + e.Message);
        }
    }

    private static Dictionary<string, object> UpdatePlayerXp(int xpValue)
    {
        Dictionary<string, object> saveData = new Dictionary<string, object>();

        if(xpValue > 0)
        {
            XpHelper xpHelper = new XpHelper();
            xpValue += userData.xp;
            int level = userData.level;

            int maxXp = xpHelper.GetMaxXpByLevel(level);

            while (xpValue >= maxXp)
            {
                xpValue = xpValue - maxXp;
                level++;
                maxXp = xpHelper.GetMaxXpByLevel(level);
            }

            if(level > userData.level)
            {
                userData.level = level;
                saveData.Add("level", level);
            }

            userData.xp = xpValue;
            saveData.Add("xp", userData.xp);
        }

        return saveData;
    }

    public static async Task<bool> IsUsernameTaken(string username)
    {
        username = username.Trim();

        if (string.IsNullOrEmpty(username))
        {
            Debug.LogWarning(">>> LoadUsernameKeyNoSensibilityCase: username IsNullOrEmpty");
            return false;
        }

        try
        {
            string lowerCaseUsername = username.ToLower();

            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            DocumentReference docRef = db.Collection("UsedUsernames").Document(lowerCaseUsername);
            DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();

            return docSnap.Exists;
        }
        catch (Exception e)
        {
            // On error, treat the username as taken to guarantee unique IDs.
            Debug.LogError(">>> Checking IsUsernameTaken caused an error. Checking username: " + username + ". Error Message: " + e.Message);
            return true;
        }
    }

    /// <summary>
    /// Loads the web-registration referral stored on WebUsers/{email}.
    /// Returns an invalid BroughtBy (IsValid == false) when the email is empty or has no doc,
    /// and also when the load itself failed.
    /// </summary>
    public static async Task<BroughtBy> LoadWebBroughtBy(string email)
    {
        BroughtBy broughtBy = new BroughtBy();

        if (string.IsNullOrEmpty(email))
            return broughtBy;

        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            DocumentReference docRef = db.Collection("WebUsers").Document(email.ToLowerInvariant());
            DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();

            if (docSnap.Exists)
                broughtBy.Deserialize(docSnap.ToDictionary());

            if (broughtBy.IsValid)
            {
                // Always "web" for this flow, whatever the doc said.
                broughtBy.source = "web";
                Debug.Log($">>> LoadWebBroughtBy: user referred on the web by affiliate {broughtBy.affiliateId}");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadWebBroughtBy: " + e.Message);
        }

        return broughtBy;
    }

    /// <summary>
    /// Creates doc with username id ( always lowercased ) and with displayName data.
    /// </summary>
    /// <param name="username"></param>
    /// <returns></returns>
    public static async Task<bool> SaveUsername(string username)
    {
        bool result = false;

        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            DocumentReference docRef = db.Collection("UsedUsernames").Document(username.ToLower());

            Dictionary<string, object> fs = new Dictionary<string, object>();
            fs.Add("displayName", username);

            await docRef.SetAsync(fs);
            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> SaveUsername: " + e.Message);
        }

        return result;
    }

    /// <summary>
    /// Saves the user account
    /// </summary>
    /// <returns></returns>
    public static async Task<bool> SaveUserData()
    {
        bool result = false;

        try
        {
            Dictionary<string, object> fs = new Dictionary<string, object>();
            userData.Serialize(fs);
            await FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(PLAYER_KEY).SetAsync(fs, SetOptions.MergeAll);
            
            OnChangedUserData?.Invoke();
            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> SaveUserData: " + e.Message);
        }

        return result;
    }

    public static async Task<bool> SaveUserSettings()
    {
        bool result = false;
        Dictionary<string, object> fs = new Dictionary<string, object>();

        try
        {
            userData.settings.Serialize(fs);
            await FirebaseFirestore.DefaultInstance
                .Collection("v3_Users").Document(PLAYER_KEY)
                .Collection("Settings").Document("Settings")
                .SetAsync(fs);

            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> SaveUserSettings: " + e.Message);
        }

        return result;
    }

    /// <summary>
    /// Saves the player's favourite training list to Firestore on the TrainingPriorities doc.
    /// MergeAll so other fields of that doc are not overwritten.
    /// </summary>
    /// <param name="favourites">Favourited TrainingKeys, in display order.</param>
    public static async Task<bool> SaveFavouriteTrainings(List<TrainingKey> favourites)
    {
        if (String.IsNullOrEmpty(PLAYER_KEY))
        {
            Debug.LogError(">>> PlayerDB: Missing player Key");
            return false;
        }

        Dictionary<string, object> fs = new Dictionary<string, object>();
        fs.Add("Favourites", favourites.Select(k => k.ToString()).ToList());

        try
        {
            await FirebaseFirestore.DefaultInstance
                .Collection("v3_Users").Document(PLAYER_KEY)
                .Collection("Settings").Document("TrainingPriorities")
                .SetAsync(fs, SetOptions.MergeAll);

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> PlayerDB: Failed to save favourites: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Loads the player's favourite training list from Firestore.
    /// Names that no longer exist in TrainingKey are silently skipped.
    /// </summary>
    public static async Task<List<TrainingKey>> LoadFavouriteTrainings()
    {
        List<TrainingKey> result = new List<TrainingKey>();
        if (String.IsNullOrEmpty(PLAYER_KEY)) return result;

        try
        {
            DocumentSnapshot snapshot = await FirebaseFirestore.DefaultInstance
                .Collection("v3_Users").Document(PLAYER_KEY)
                .Collection("Settings").Document("TrainingPriorities")
                .GetSnapshotAsync();

            if (snapshot.Exists)
            {
                Dictionary<string, object> fs = snapshot.ToDictionary();
                var raw = FSConverter.ToList("Favourites", fs, debugError: false);
                foreach (var item in raw)
                {
                    if (Enum.TryParse(item.ToString(), out TrainingKey key))
                        result.Add(key);
                }
            }

            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadFavouriteTrainings: " + e.Message);
        }

        return result;
    }

    public static async Task<bool> SaveUserNotificationsProgress()
    {
        bool result = false;

        try
        {
            Dictionary<string, object> fs = new Dictionary<string, object>();
            userData.NotificationHistory.Serialize(fs);
            
            await FirebaseFirestore.DefaultInstance
                .Collection("v3_Users").Document(PLAYER_KEY)
                .Collection("Notifications").Document("NotificationsHistory")
                .SetAsync(fs);
            
            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> Save User Notifications Progress: " + e.Message);
        }

        return result;
    }

    public static async Task<bool> LoadUserNotificationsProgress()
    {
        bool result = false;

        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            DocumentReference docRef = db.Collection("v3_Users").Document(PLAYER_KEY)
                .Collection("Notifications").Document("NotificationsHistory");

            DocumentSnapshot documentSnapshot = await docRef.GetSnapshotAsync();

            if (documentSnapshot.Exists)
            {
                userData.NotificationHistory.Deserialize(documentSnapshot.ToDictionary());
                Debug.Log(">>> LoadUserNotificationProgress: Notifications loaded correctly");
                result = true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>>LoadUserNotificationProgress: " + e.Message);
        }

        return result;
    }

    public static async Task<bool> UpdateUserDataField(string field, object value)
    {
        bool result = false;

        try
        {
            await FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(PLAYER_KEY).UpdateAsync(field, value);
            result = true;
            OnChangedUserData?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogError(">>> UpdateUserDataField: " + e.Message);
        }

        return result;
    }

    public static async Task<bool> UpdateUserDataFields(Dictionary<string, object> fs)
    {
        bool result = false;

        try
        {
            await FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(PLAYER_KEY).UpdateAsync(fs);
            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> UpdateUserDataField: " + e.Message);
        }

        OnChangedUserData?.Invoke();
        return result;
    }

    /// <summary>
    /// Loads data from the User Save the last time played
    /// </summary>
    /// <returns></returns>
    public static async Task<LoadUserDataResultData> LoadUserData()
    {
        userData = null;
        _pathTeamParent = "";
        TrainingConfig.isEditingConfig = false;

        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            DocumentReference docRef = db.Collection("v3_Users").Document(PLAYER_KEY);
            DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();

            if (docSnap.Exists)
            {
                userData = new UserData();
                userData.key = PLAYER_KEY;
                userData.Deserialize(docSnap.ToDictionary());
                TrainingConfig.isEditingConfig = (UserPermission)userData.permission == UserPermission.SuperAdmin || ((UserPermission)userData.permission == UserPermission.User && !String.IsNullOrEmpty(userData.teamId));

                FirebaseUser currentUser = FirebaseAuth.DefaultInstance.CurrentUser;
                Dictionary<string, object> fs = new Dictionary<string, object>();

                userData.lastSignDate = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
                fs.Add("lastSignDate", userData.lastSignDate);

                if (userData.creationDate == 0)
                {
                    Debug.Log(">>> LoadUserData: update creationDate");
                    userData.creationDate = (long)(currentUser.Metadata.CreationTimestamp / 1000);
                    fs.Add("creationDate", userData.creationDate);
                }

                if (userData.verified != currentUser.IsEmailVerified)
                {
                    Debug.Log(">>> LoadUserData: update verified");
                    userData.verified = currentUser.IsEmailVerified;
                    fs.Add("verified", userData.verified);
                }

                if (string.IsNullOrEmpty(userData.language))
                {
                    // For users that don't have this field yet.
                    Debug.Log(">>> LoadUserData: update language");
                    userData.language = PlayerPrefs.GetString("languageSufix");
                    fs.Add("language", userData.language);
                }

                if (userData.platform != "RIOT" && userData.platform != "Tormenta" && userData.platform != Application.platform.ToString())
                {
                    Debug.Log(">>> LoadUserData: update platform");
                    userData.platform = Application.platform.ToString();
                    fs.Add("platform", userData.platform);
                }

                if (userData.challengesDate == 0)
                {
                    Debug.Log(">>> LoadUserData: update (create) challengesDate");
                    userData.challengesDate = DateTimeOffset.Now.ToUnixTimeSeconds();
                    fs.Add("challengesDate", userData.challengesDate);
                }

                if (string.IsNullOrEmpty(userData.country) || userData.country.Length > 2 || string.IsNullOrEmpty(userData.region))
                {
                    if (UserIp.IpData != null)
                    {
                        UpdateUserCountryAndRegion();
                    }
                    else
                    {
                        Debug.Log(">>> LoadUserData: Country/region needs to be updated. IP data still not loaded, so setting callback");
                        UserIp.OnIpDataLoaded += UpdateUserCountryAndRegionCallback;
                    }
                }

                if (fs.Count > 0)
                {
                    await UpdateUserDataFields(fs);
                }

                await LoadUserTutorials();
                Debug.Log(">>> UserData Loaded correctly: " + userData.username);
                return new LoadUserDataResultData(LoadUserDataResultData.ResultType.Success);
            }
            else
            {
                Debug.LogWarning(">>> UserData from: " + PLAYER_KEY + " does not exist!");
                return new LoadUserDataResultData(LoadUserDataResultData.ResultType.NotFound);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadUserData: " + e.Message + " | Trace: " + e.StackTrace);
            return new LoadUserDataResultData(LoadUserDataResultData.ResultType.Error, e);
        }
    }

    /// <summary>
    /// Loads the Firestore document "v3_Users/{uid}/Settings/Settings" into PlayerDB.userData.settings.
    /// Call after LoadUserData. If the document is missing or can't be loaded,
    /// default values are applied.
    /// </summary>
    public static async Task LoadUserSettings()
    {
        userData.settings = new UserSettings();

        try
        {
            DocumentSnapshot documentSnapshot = await FirebaseFirestore.DefaultInstance
                .Collection("v3_Users").Document(PLAYER_KEY)
                .Collection("Settings").Document("Settings")
                .GetSnapshotAsync();

            if (documentSnapshot.Exists)
            {
                userData.settings.Deserialize(documentSnapshot.ToDictionary());
                Debug.Log(">>> LoadUserSettings: UserData Settings loaded correctly");
            }
            else
            {
                userData.settings.SetDefaultValues();
                Debug.Log(">>> LoadUserSettings: UserData Settings wasn't found, created default settings");
            }
        }
        catch
        {
            userData.settings.SetDefaultValues();
            Debug.Log(">>> LoadUserSettings: Couldn't load UserData Settings properly, created default settings");
        }
    }

    private static void UpdateUserCountryAndRegion()
    {
        if (UserIp.IpData == null)
        {
            Debug.LogError(">>> UpdateCountryAndRegion: UserIp.IpData is null");
            return;
        }

        Dictionary<string, object> fs = new Dictionary<string, object>();
        string country = UserIp.IpData.country_code;

        if ((string.IsNullOrEmpty(userData.country) || userData.country.Length > 2) && !string.IsNullOrEmpty(country))
        {
            userData.country = country;
            fs.Add("country", country);
        }

        // Only save the ISO 3166-2 region code, not region names.
        string region = UserIp.IpData.GetIsoRegionCode();
        if (string.IsNullOrEmpty(userData.region) && !string.IsNullOrEmpty(region) && userData.country == UserIp.IpData.country_code)
        {
            userData.region = region;
            fs.Add("region", region);
        }

        if (fs.Count == 0)
        {
            return;
        }

        Debug.Log(">>> LoadUserData: Updating country/region: " + userData.country + " / " + userData.region);
        _ = UpdateUserDataFields(fs);
    }

    private static void UpdateUserCountryAndRegionCallback()
    {
        UserIp.OnIpDataLoaded -= UpdateUserCountryAndRegionCallback;
        UpdateUserCountryAndRegion();
    }

    public static async Task<bool> IsUserRegisteredOnDiscord()
    {
        FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
        DocumentReference docRef = db.Collection("DiscordUsers_v1").Document(PLAYER_KEY);
        DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();
        return docSnap.Exists;
    }

    public static async Task<bool> IsUserLinkedWithRiotID()
    {
        FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
        DocumentReference docRef = db.Collection("LolGames_v1").Document(PLAYER_KEY);
        DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();
        return docSnap.Exists;
    }

    public static async Task<bool> IsUserMissingAccountLinks()
    {
        bool isRegisteredOnDiscord = await IsUserRegisteredOnDiscord();
        bool isLinkedWithRiotID = await IsUserLinkedWithRiotID();
        return !isRegisteredOnDiscord || !isLinkedWithRiotID;
    }


    public static async Task<bool> SaveResults(ResultData trainingResult)
    {
        bool result = false;

        try
        {
            Dictionary<string, object> fs = new Dictionary<string, object>();
            trainingResult.Serialize(fs);

            if (trainingResult.trainingSource != TrainingSource.Custom)
                await AddXp(trainingResult.GetXpValue());

            await SubmitResult(trainingResult, fs);
            await SaveTrainingResultInDumpster(trainingResult, fs);
            await TrainingTracker.AddTraining(trainingResult);
            await UpdateChallenges(ChallengeActivator.TrainingCompleted, trainingResult);
            Debug.Log($">>>Saved Result from training {trainingResult.trainingTitle.trainingKey} in database correctly.");
            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError($">>>Error Saving TrainingResult {trainingResult.trainingTitle.trainingKey}: {e.Message} || {e.StackTrace}");
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Sends a finished training result to the backend's submitResult function and keeps
    /// its response. Any failure while sending leaves the result in ResultSubmitQueue, which
    /// is flushed before the next submission so results arrive in the order they were played.
    /// </summary>
    private static async Task SubmitResult(ResultData resultData, Dictionary<string, object> fs)
    {
        string resultId = resultData.TrainingResultID;
        string trainingKey = resultData.trainingTitle.trainingKey.ToString();
        long timestamp = resultData.Timestamp.ToUnixTimeSeconds();

        // Build the payload before touching the network: if this fails, nothing is sent
        // and nothing is queued.
        string bodyJson;
        string levelling;

        try
        {
            Dictionary<string, object> candidate = ResultSubmitClient.ForSubmit(fs);
            levelling = $"{candidate.GetValueOrDefault("levelingVersionPrefix")} / {candidate.GetValueOrDefault("levelingVersion")}";
            bodyJson = ResultSubmitClient.BuildBodyJson(candidate);
        }
        catch (Exception e)
        {
            Debug.LogError($">>>PlayerDB: Could not build the submitResult payload for {trainingKey} ({resultId}): {e.Message}");
            return;
        }

        try
        {
            bool backlogCleared = await ResultSubmitQueue.FlushAsync();

            if (!backlogCleared || !ResultSubmitClient.IsNetworkReachable)
            {
                ResultSubmitQueue.Enqueue(resultId, trainingKey, timestamp, bodyJson,
                    backlogCleared ? "no network" : "older results still pending");
                return;
            }

            LastResultSubmitResponse = await ResultSubmitClient.SubmitAsync(bodyJson);
            Debug.Log($">>>PlayerDB: submitResult ({CloudFunctionsBackend.TargetName(BackendService.Results)}) stored {trainingKey} L{resultData.level} ({resultId}){(LastResultSubmitResponse.duplicate ? " (duplicate)" : "")}, sent with levelling {levelling}: {ResultSubmitClient.Describe(LastResultSubmitResponse.ranking)}. Streak: {LastResultSubmitResponse.streak?.currentDays} day(s), total trainings: {LastResultSubmitResponse.totals?.trainings}.");

            // -1 means there is no previous best to compare against.
            resultData.previousBestScore = LastResultSubmitResponse.ranking?.previousBestScore ?? -1;
        }
        catch (ResultSubmitException e) when (e.IsInvalidPayload)
        {
            // No point in queueing a payload the function rejected as malformed: retrying the
            // exact same bytes would fail again.
            Debug.LogError($">>>PlayerDB: submitResult rejected {trainingKey} ({resultId}) as malformed, result dropped: {e.Body}");
        }
        catch (Exception e)
        {
            Debug.LogWarning($">>>PlayerDB: submitResult failed for {trainingKey} ({resultId}), queued for retry: {e.Message}");
            ResultSubmitQueue.Enqueue(resultId, trainingKey, timestamp, bodyJson, e.Message);
        }
    }

    /// <summary>
    /// Mirrors the result, with the user's email and key, into the ResultsDumpster collection.
    /// </summary>
    private static async Task SaveTrainingResultInDumpster(ResultData resultData, Dictionary<string, object> fs)
    {
        try
        {
            Dictionary<string, object> dumpsterFs = new Dictionary<string, object>(fs);
            dumpsterFs["userEmail"] = userData.email;
            dumpsterFs["userKey"] = PLAYER_KEY;
            dumpsterFs["trainingKey"] = resultData.trainingTitle.trainingKey.ToString();

            await FirebaseFirestore.DefaultInstance.Collection("ResultsDumpster").Document(resultData.TrainingResultID).SetAsync(dumpsterFs);
        }
        catch (Exception e)
        {
            Debug.LogError(">>>PlayerDB: Error while saving training in dumpster: " + e.Message + " - " + e.StackTrace);
        }
    }

    //Queries the last results of a training task and level; only runs when limit > 0
    public static async Task<List<ResultData>> LoadLastTrainingResults(TrainingSkill trainingSkill, TrainingTask trainingTask, TrainingKey trainingKey, int level, int limit)
    {
        List<ResultData> results = new List<ResultData>();

        try
        {
            if (limit > 0)
            {
                string path = _pathTeamParent + "v3_Trainings" + "/" + PLAYER_KEY + "/" + trainingSkill;

                await FirebaseFirestore.DefaultInstance.Collection(path).WhereEqualTo("training", trainingKey.ToString()).WhereEqualTo("task", trainingTask.ToString()).WhereEqualTo("level", level).OrderByDescending("timestamp").Limit(limit).GetSnapshotAsync();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadLastTrainingsResults: " + e.Message);
        }

        return results;
    }


    //Gets trainings from a specific training-skill group newer than the timestamp
    public static async Task<List<StatisticEntry>> GetStatisticsFromTimeStamp(TrainingSkill trainingSkill, long timestamp)
    {
        List<StatisticEntry> results = new List<StatisticEntry>();

        try
        {
            string path = _pathTeamParent + "v3_Trainings" + "/" + PLAYER_KEY + "/" + trainingSkill;


            QuerySnapshot querySnapshot = await FirebaseFirestore.DefaultInstance.Collection(path).WhereGreaterThan("timestamp", timestamp)
                .OrderBy("timestamp").GetSnapshotAsync();

            foreach (DocumentSnapshot document in querySnapshot.Documents)
            {

                Dictionary<string, object> documentContent = document.ToDictionary();

                StatisticEntry stat;
                stat.timeStamp = ToLong(documentContent["timestamp"]);
                stat.level = ToInt(documentContent["level"]);
                stat.score = ToInt(documentContent["score"]);
                results.Add(stat);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> GetStatisticsByLastDays: " + e.Message);
        }

        return results;
    }

    /// <summary>
    /// Saves times user played each champion, for creation of leaderboards of most played champion in a week
    /// </summary>
    /// <param name="championKey"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static async Task<bool> SaveUsedChampion(string championKey, int value)
    {
        bool result = false;

        try
        {
            if (value == 0)
            {
                Dictionary<string, object> fs = new Dictionary<string, object>();
                foreach (var item in ChampionManager.GetUsedChampions())
                {
                    fs.Add(item.Key, item.Value);
                }

                await FirebaseFirestore.DefaultInstance.Collection("v3_UsedChampions").Document(PLAYER_KEY).SetAsync(fs);
            }
            else
            {
                Dictionary<string, object> fs = new Dictionary<string, object> { { championKey, value } };

                await FirebaseFirestore.DefaultInstance.Collection("v3_UsedChampions").Document(PLAYER_KEY).UpdateAsync(fs);
            }

            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> IncreaseUsedChampion: " + e.Message);
        }

        return result;
    }

    /// <summary>
    /// Loads times user played each champion, for creation of leaderboards of most played champion in a week
    /// </summary>
    /// <returns></returns>
    public static async Task<Dictionary<string, int>> LoadUsedChampions()
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        Dictionary<string, object> fs = new Dictionary<string, object>();

        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            DocumentReference docRef = db.Collection("v3_UsedChampions").Document(PLAYER_KEY);
            DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();

            if (docSnap.Exists)
            {
                fs = docSnap.ToDictionary();

                if (fs.Count > 0)
                {
                    Type champKeyType = typeof(ChampionKey);

                    foreach (KeyValuePair<string, object> item in fs)
                    {
                        if (Enum.IsDefined(champKeyType, item.Key))
                        {
                            result.Add(item.Key, ToInt(item.Value));
                        }
                    }
                }
            }

            //Data base dont have Ezreal Stats
            string ezrealKey = ChampionKey.Ezreal.ToString();

            if (!fs.ContainsKey(ezrealKey))
            {
                Debug.LogWarning(">>> LoadUsedChampions: Ezreal not found.");
                result.Add(ezrealKey, 0);
                fs.Add(ezrealKey, 0);
                await db.Collection("v3_UsedChampions").Document(PLAYER_KEY).SetAsync(fs);
            }

        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadUsedChampions: " + e.Message);
        }

        return result;
    }

    public static async Task<bool> SaveTraining(TrainingParentSO training, TrainingKey trainingKey, bool test)
    {

#if !UNITY_EDITOR
        Debug.LogError(">>>Save training can only be done in Editor or Dev Build.");
        return false;
#else
        TrainingTitle trainingTitle = new TrainingTitle(trainingKey);

        try
        {
            DictStr dictLevel = new DictStr();

            _ = dictLevel.TrainingNumber(trainingTitle);

            Dictionary<string, object> fs = new Dictionary<string, object>();
            training.Serialize(fs);

            LogSerialization(trainingKey.ToString(), fs);

            if (!test)
            {
                await FirebaseFirestore.DefaultInstance.Collection(FirestoreCollections.V3_TRAINING_LEVELS).Document(dictLevel.Level(training.level)).SetAsync(fs);
                Debug.Log(">>> Saving training: " + trainingKey + " level: " + training.level);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> SaveTraining: " + e.Message);
            return false;
        }

        return true;
#endif
    }

    private static void LogSerialization(string trainingKey, Dictionary<string, object> serializedDictionary)
    {
        Debug.Log(">>>LogSerialization: Path: TrainingsUG_Live/26.11.2/Trainings/" + trainingKey + "/Training");

        Debug.Log(">>>LogSerialization: Serializing training: " + trainingKey);
        foreach (KeyValuePair<string, object> item in serializedDictionary)
        {
            Debug.Log($">>>{item.Key} : {item.Value}");
        }

        Debug.Log("LogSerialization: Finished Serialization Dictionary Level ===== ");
    }

    private static void ChampionLogSerialization(string championKey, Dictionary<string, object> serializedDictionary, string collection)
    {
        Debug.Log(">>>LogSerialization: Path: " + collection);

        Debug.Log(">>>LogSerialization: Serializing champion: " + championKey);
        foreach (KeyValuePair<string, object> item in serializedDictionary)
        {
            Debug.Log($">>>{item.Key} : {item.Value}");
        }

        Debug.Log("ChampionLogSerialization: Finished Serialization Dictionary Level ===== ");
    }

    public static async Task<T> LoadTrainingFromDB<T>(T training, TrainingKey key, int level) where T : new()
    {
        TrainingTitle trainingTitle = new TrainingTitle(key);
        return await LoadTrainingFromDB<T>(training, trainingTitle.trainingKey.ToString(), level);
    }

    /// <summary>
    /// Firestore path for a single training level document.
    /// </summary>
    public static string GetTrainingLevelDocumentPath(string trainingKey, string documentId)
    {
        return _pathTeamParent + "TrainingsUG_Live/26.11.2/Trainings/" + trainingKey + "/Training/" + documentId;
    }

    /// <summary>
    /// Fetches the raw Firestore level document (or null if missing) without deserializing it.
    /// </summary>
    public static async Task<Dictionary<string, object>> LoadTrainingLevelDocument(string trainingKey, string documentId)
    {
        DocumentReference docRef = FirebaseFirestore.DefaultInstance.Document(GetTrainingLevelDocumentPath(trainingKey, documentId));
        DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();
        return docSnap.Exists ? docSnap.ToDictionary() : null;
    }

    public static async Task<T> LoadTrainingFromDB<T>(T training, string trainingKey, int level) where T : new()
    {
        T result = new T();

        try
        {
            TrainingParentSO trainingSO = training as TrainingParentSO;

            if (trainingSO != null)
            {
                string path = _pathTeamParent + "TrainingsUG_Live/26.11.2/Trainings/" + trainingKey + "/Training";

                FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
                DocumentReference docRef = db.Collection(path).Document(level.ToString());
                DocumentSnapshot docSnap = await docRef.GetSnapshotAsync();

                if (!docSnap.Exists)
                {
                    Debug.LogWarning(">>>LoadTrainingSO: Using default values because Training " + trainingKey + " - lvl " + level.ToString() + " doesn't exist in DataBase");
                    trainingSO.Deserialize(new Dictionary<string, object>()); //Use default values
                    trainingSO.level = level;
                    return training;
                }
      
                trainingSO.Deserialize(docSnap.ToDictionary());
                Debug.Log(">>>LoadTrainingSO: Loaded " + trainingKey + " level " + docSnap.Id);              
                return training;
            }
            else
            {
                Debug.LogError(">>>LoadTrainingSO: Parameter Training isn't a TrainingParentSO");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format(">>>LoadAnyTraining: {0} level {1}: {2} {3}", trainingKey, level, e.Message, e.StackTrace));
        }

        return result;
    }

    [Obsolete("Never called. Achievements and daily missions are not loaded at runtime.")]
    public static async Task LoadChallenges()
    {
        await LoadUgRewards();
        await LoadAchievements();
        await LoadDailyMissions();
        await UpdateChallenges(ChallengeActivator.Login, null);
    }

    [Obsolete("Only reachable from LoadChallenges, which is never called.")]
    private static async Task LoadAchievements()
    {
        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            achievements = new AchievementsGenerator().GenerateChallenges();
            string path = "Challenges/" + PLAYER_KEY + "/Achievements";
            Query query = db.Collection(path);
            QuerySnapshot querySnapshot = await query.GetSnapshotAsync();

            foreach (DocumentSnapshot documentSnapshot in querySnapshot.Documents)
            {
                // Update achievement
                achievements.Find(x => x.Challenge.key == documentSnapshot.Id).SetProgressData(documentSnapshot.ToDictionary());
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadAchievements: " + e.Message);
        }
    }

    /// <summary>
    /// Removes expired daily missions and creates the new ones.
    /// </summary>
    /// <returns></returns>
    public static async Task LoadDailyMissions()
    {
        FirebaseFirestore db = FirebaseFirestore.DefaultInstance;

        try
        {
            string path = "Challenges/" + PLAYER_KEY + "/DailyMissions";
            QuerySnapshot querySnapshot = await FirebaseFirestore.DefaultInstance.Collection(path).GetSnapshotAsync();

            List<DocumentSnapshot> documentList = new List<DocumentSnapshot>();
            int daysFromLastDailyMissions = (System.DateTimeOffset.Now - DateTimeOffset.FromUnixTimeSeconds(userData.challengesDate)).Days;

            foreach (DocumentSnapshot documentSnapshot in querySnapshot.Documents)
            {
                Dictionary<string, object> documentContent = documentSnapshot.ToDictionary();
                int claimDays = ToInt(documentContent["claimDays"]);

                if (daysFromLastDailyMissions > ToInt(documentContent["createdDays"]))
                {
                    if (ToBool(documentContent["isCompleted"]) == false || (claimDays > -1 && claimDays < daysFromLastDailyMissions))
                    {
                        await FirebaseFirestore.DefaultInstance.Collection(path).Document(documentSnapshot.Id).DeleteAsync();
                        continue;
                    }
                }

                documentList.Add(documentSnapshot);
            }

            //We Only need to create new Daily if its expired
            List<ChallengeClass> newDailyMissions = new DailyMissionsGenerator().GenerateNewChallenges(daysFromLastDailyMissions, documentList);
            int numberOfChallenges = newDailyMissions.Count;

            for (int i = 0; i < numberOfChallenges; i++)
            {
                ChallengeFsStruct challenge = newDailyMissions[i].ChallengeFsStruct();
                await FirebaseFirestore.DefaultInstance.Collection(path).Document(challenge.key).SetAsync(challenge.fs);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadDailyMissions: " + e.Message);
        }
    }

    private static async Task LoadUgRewards()
    {
        try
        {
            FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
            ugRewards = new UgRewardsGenerator().GenerateChallenges();
            string path = "Challenges/" + PLAYER_KEY + "/UgRewards";
            Query query = db.Collection(path);
            QuerySnapshot querySnapshot = await query.GetSnapshotAsync();

            foreach (DocumentSnapshot documentSnapshot in querySnapshot.Documents)
            {
                // Update reward
                ugRewards.Find(x => x.Challenge.key == documentSnapshot.Id).SetProgressData(documentSnapshot.ToDictionary());
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadUgRewards: " + e.Message);
        }
    }

    /// <summary>
    /// updates either login, challenge, training data or tutorial data progress of the loaded challenges.
    /// </summary>
    /// <param name="activator"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static async Task UpdateChallenges(ChallengeActivator activator, object data = null)
    {
        bool control = false;

        if (ugRewards.Count > 0)
        {
            bool control2 = await UpdateChallenges(ugRewards, activator, data);

            if (control2)
                control = true;
        }

        if (achievements.Count > 0)
        {
            bool control2 = await UpdateChallenges(achievements, activator, data);

            if (control2)
                control = true;
        }
        
        if (dailyMissions.Count > 0)
        {
            bool control2 = await UpdateChallenges(dailyMissions, activator, data);
            
            if (control2)
                control = true;
        }

        if (control == true)
            OnChangedUserData?.Invoke();
    }

    private static async Task<bool> UpdateChallenges(List<ChallengeClass> list, ChallengeActivator activator, object data)
    {
        int count = 0;
        FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
        ChallengeClass item = null;
        ChallengeFsStruct challenge = list[0].ChallengeFsStruct();
        string path = "Challenges/" + PLAYER_KEY + "/" + challenge.subCollection;
        int n = list.Count;

        for (int i = 0; i < n; i++)
        {
            try
            {
                item = list[i];

                if (item.UpdateProgress(activator, data))
                {
                    challenge = item.ChallengeFsStruct();
                    await db.Collection(path).Document(challenge.key).SetAsync(challenge.fs);
                    item.Refresh();
                    count++;
                }
            }
            catch (Exception e)
            {

                if (item == null)
                {
                    Debug.LogError(">>> UpdateChallenges " + path + ": " + e.Message);
                }
                else
                {
                    Debug.LogError(">>> UpdateChallenges: " + path + "/" + item.Challenge.key + ": " + e.Message);
                }
            }
        }

        return count > 0;
    }

    public static async Task SaveClaimChallenge(ChallengeClass challengeClass)
    {
        ChallengeFsStruct challenge = challengeClass.ChallengeFsStruct();
        string path = "Challenges/" + PLAYER_KEY + "/" + challenge.subCollection;

        try
        {
            await FirebaseFirestore.DefaultInstance.Collection(path).Document(challenge.key).SetAsync(challenge.fs);
            challengeClass.Refresh();

            await UpdateChallenges(ChallengeActivator.Challenge, challengeClass);
        }
        catch (Exception e)
        {
            Debug.LogError(">>> SaveChallengeProgress: " + path + " " + e.Message);
        }
    }

    public static async Task AddXp(int xpValue)
    {
        if (xpValue > 0)
        {
            await UpdateUserDataFields(UpdatePlayerXp(xpValue));
        }
    }

    /// <summary>
    /// To check if there are pending purchases to be handled
    /// </summary>
    /// <returns></returns>
    public static async Task<List<PurchaseData>> LoadPurchases()
    {
        List<PurchaseData> results = new List<PurchaseData>();
        string path = "Purchases/" + PLAYER_KEY + "/Data";

        try
        {
            foreach (DocumentSnapshot documentSnapshot in (await FirebaseFirestore.DefaultInstance.Collection(path).GetSnapshotAsync()).Documents)
            {
                PurchaseData purchaseData = new PurchaseData();
                purchaseData.Deserialize(documentSnapshot.ToDictionary());
                results.Add(purchaseData);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadPendingPurchases: " + e.Message);
        }

        return results;
    }

    /// <summary>
    /// To keep purchases if save fails then retry load and mark is as error
    /// </summary>
    /// <param name="purchaseData"></param>
    /// <returns></returns>
    public static async Task<bool> SavePurchase(PurchaseData purchaseData)
    {
        bool result = false;
        string path = "Purchases/" + PLAYER_KEY + "/Data";
        purchaseData.timestamp = await TimestampIp.GetTimestamp();
        purchaseData.isFSError = false;

        try
        {
            Dictionary<string, object> fs = new Dictionary<string, object>();
            DocumentReference docRef;

            if (string.IsNullOrEmpty(purchaseData.key))
            {
                docRef = FirebaseFirestore.DefaultInstance.Collection(path).Document();
                purchaseData.key = docRef.Id;
            }
            else
            {
                docRef = FirebaseFirestore.DefaultInstance.Collection(path).Document(purchaseData.key);
            }

            purchaseData.Serialize(fs);
            await docRef.SetAsync(fs);
            result = true;
        }
        catch (Exception e)
        {
            purchaseData.isFSError = true;
            if (!purchaseData.isPurchaseError) purchaseData.error = string.IsNullOrEmpty(e.Message) ? "Save purchase fails." : e.Message;
            Debug.LogError($">>> SavePurchaseData: {purchaseData.clientType} {purchaseData.key} {e.Message}");
        }

        return result;
    }

    private static bool ToBool(object fsField)
    {
        return (fsField != null) && (bool)fsField;
    }

    private static int ToInt(object fsField)
    {
        return fsField != null ? int.Parse(fsField.ToString()) : 0;
    }

    private static long ToLong(object fsField)
    {
        return fsField != null ? long.Parse(fsField.ToString()) : 0;
    }


    /// Content Creator

    public static async Task<bool> ContentCreatorHasVideoguides()
    {
        bool result = false;

        try
        {
            QuerySnapshot querySnapshot = await FirebaseFirestore.DefaultInstance.Collection("ContentCreators").Document(SubscriptionHandler.ContentCreator).Collection("Videoguides").GetSnapshotAsync();
            result = querySnapshot.Count > 0;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> ContentCreatorHasVideoguides: " + e.Message);
        }

        return result;
    }

    public static async Task<List<TipData>> LoadVideoData()
    {
        List<TipData> results = new List<TipData>();
        string path = FirestoreCollections.CONTENT_CREATOR_VIDEOGUIDES_PATH;
        TipDataFS tipDataFS = new TipDataFS();

        try
        {
            foreach (DocumentSnapshot documentSnapshot in (await FirebaseFirestore.DefaultInstance.Collection(path).GetSnapshotAsync()).Documents)
            {
                string section = documentSnapshot.Id;

                foreach (DocumentSnapshot subDocumentSnapshot in (await FirebaseFirestore.DefaultInstance.Collection($"{path}/{section}/Videos").GetSnapshotAsync()).Documents)
                {
                    results.Add(tipDataFS.Deserialize(subDocumentSnapshot.Id, documentSnapshot.Id, subDocumentSnapshot.ToDictionary()));
                }
            }

            results = results.OrderBy(x => x.id).ToList();
        }
        catch (Exception e)
        {
            Debug.LogError(">>> LoadTips: " + e.Message);
        }

        return results;
    }

    public static async Task<bool> SaveTip(string id, string sectionKey, TipData tipData)
    {
        bool result = false;
        string path = FirestoreCollections.CONTENT_CREATOR_VIDEOGUIDES_PATH;

        try
        {
            Dictionary<string, object> fs = new TipDataFS().Serialize(tipData);
            await FirebaseFirestore.DefaultInstance.Collection($"{path}/{sectionKey}/Videos").Document(id).SetAsync(fs);
            result = true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>> SaveTip: " + path + "/" + tipData.id + " " + e.Message);
        }

        return result;
    }
}
