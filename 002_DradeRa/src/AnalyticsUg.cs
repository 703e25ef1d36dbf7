/*
 * Builds and records product analytics events. Each event method fills a string-keyed parameter
 * dictionary and passes it to Send, which adds user-wide fields (subscription status, rank, level,
 * language, account age, user kind) and hands the event to the current IAnalyticsBackend. Every
 * event method except TrainingAbandonedOnQuit wraps its work in try/catch and only logs failures,
 * so an exception thrown while building or sending an event does not reach the caller. Some static
 * state is shared across calls: a flag that pairs TrainingStarted with TaskFinished so a quit in
 * the middle of a run can still be reported, per-session unlock and rank-up counters, an unlock
 * streak, and the set of paywall surfaces whose trial CTA has already been sent. Initialize swaps
 * the default debug backend for a real one, and SetUserId resets the per-user state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using System.Linq;

#region Initialization

public static partial class AnalyticsUg
{
    /// <summary>
    /// Static, so it survives scene loads; only one run is tracked, so calling TrainingStarted
    /// twice without a finish just leaves it true.
    /// </summary>
    static bool _trainingInProgress = false;
    /// <summary>
    /// Counts progressions that unlocked a level since the last SetUserId;
    /// AppendProgressionParameters attaches it to every training event.
    /// </summary>
    static int _sessionUnlocks = 0;
    /// <summary>
    /// Counts progressions whose rank number went up since the last SetUserId.
    /// </summary>
    static int _sessionRankUps = 0;
    /// <summary>
    /// Counts consecutive unlocking progressions; any progression without an unlock resets it, so
    /// three unlocks followed by a stay give 1, 2, 3, 0.
    /// </summary>
    static int _unlockStreak = 0;
    /// <summary>
    /// Rank table loaded lazily by RankNumber; if Load returns null, it is tried again on the next
    /// call.
    /// </summary>
    static ITrainingProgressionRankDecider _ranks;
    /// <summary>
    /// Default backend, so events sent before Initialize still have somewhere to go.
    /// </summary>
    static IAnalyticsBackend _backend = new DebugAnalyticsBackend();

    public static void Initialize(IAnalyticsBackend backend)
    {
        // A null argument falls back to a debug backend, so _backend is never null for Send, Flush
        // and the consent and user-id calls.
        _backend = backend ?? new DebugAnalyticsBackend();
    }

    public static void SetConsent(bool granted)
    {
        _backend.SetConsent(granted);
    }

    public static void SetUserId(string userId)
    {
        _backend.SetUserId(userId);
        // Resets the per-user dedupe set and session counters so values from the previous account
        // do not carry into the next user's events; _trainingInProgress and the rank cache are
        // kept.
        _trialCtaSurfacesShown.Clear();
        _sessionUnlocks = 0;
        _sessionRankUps = 0;
        _unlockStreak = 0;
    }

    public static void Flush()
    {
        _backend.Flush();
    }

    static void Send(string eventName, Dictionary<string, object> parameters = null)
    {
        // Common fields are written after the event-specific ones, so a caller key with the same
        // name, such as "trainingScore", is kept but "userLevel" or "subscriptionStatus" would be
        // overwritten.
        _backend.Record(new AnalyticsEventData(eventName, AppendCommonParameters(parameters)));
    }

    static Dictionary<string, object> AppendCommonParameters(Dictionary<string, object> parameters)
    {
        // With no user data loaded, the dictionary is returned unchanged (possibly null), so
        // events before login carry only their own fields; otherwise the caller's dictionary is
        // modified in place.
        UserData user = PlayerDB.userData;
        if (user == null)
            return parameters;

        if (parameters == null)
            parameters = new Dictionary<string, object>();

        // Computed once so that accountAgeDays and accountAgeBucket always agree within one event.
        int accountAgeDays = GetAccountAgeDays(user.creationDate);

        parameters["subscriptionStatus"] = GetSubscriptionStatus();
        // The stored integer is cast to LeagueRank and sent by name; a value with no matching
        // member would render as its number.
        parameters["lolRank"] = ((LeagueRank)user.lolRank).ToString();
        parameters["userLevel"] = user.level;
        // Prefers the live language from the localization singleton and falls back to the stored
        // user language when that singleton does not exist.
        parameters["appLanguage"] = LocalizationManager.instance != null
            ? LocalizationManager.instance.GetCurrentLanguageLocalizationSufix()
            : user.language;
        parameters["accountAgeDays"] = accountAgeDays;
        parameters["accountAgeBucket"] = GetAccountAgeBucket(accountAgeDays);
        parameters["userKind"] = GetUserKind(user.permission);

        return parameters;
    }

    static string GetSubscriptionStatus()
    {
        // Valid maps to "premium", Expired to "expired", and every other state to "free".
        switch (SubscriptionHandler.SubscriptionState)
        {
            case SubscriptionState.Valid:
                return "premium";
            case SubscriptionState.Expired:
                return "expired";
            default:
                return "free";
        }
    }

    static int GetAccountAgeDays(long creationDateUnixSeconds)
    {
        // A zero or negative timestamp is treated as unknown and reported as age 0.
        if (creationDateUnixSeconds <= 0)
            return 0;

        DateTimeOffset createdAtUtc = DateTimeOffset.FromUnixTimeSeconds(creationDateUnixSeconds);
        double days = (DateTimeOffset.UtcNow - createdAtUtc).TotalDays;
        // The cast truncates, so 36 hours gives 1.5 days and then 1; a creation time in the future
        // gives a negative value, which is clamped to 0.
        return Math.Max(0, (int)days);
    }

    static string GetAccountAgeBucket(int accountAgeDays)
    {
        // Ranges are 0 for day0, 1–7 for week1, 8–30 for month1, 31–90 for month3, 91–365 for
        // year1, and above that veteran; for example, 45 days falls in month3.
        if (accountAgeDays < 1)
            return "day0";
        if (accountAgeDays <= 7)
            return "week1";
        if (accountAgeDays <= 30)
            return "month1";
        if (accountAgeDays <= 90)
            return "month3";
        if (accountAgeDays <= 365)
            return "year1";

        return "veteran";
    }

    static string GetUserKind(int permission)
    {
        // Only 1 and 99 get their own labels; every other permission value is reported as
        // "player".
        switch (permission)
        {
            case 1:
                return "team";
            case 99:
                return "internal";
            default:
                return "player";
        }
    }
}

#endregion Basic
#region Player Training

public static partial class AnalyticsUg
{
    public static void TaskFinished(TaskFinishedState finishedState, int score = 0)
    {
        try
        {
            // The flag is cleared before the parameters are built, so even if building throws, a
            // later TrainingAbandonedOnQuit will not send a second finish for this run.
            _trainingInProgress = false;
            // The training is read from TrainingConfig's current data, not passed in, so it must
            // still point at the run that just ended.
            var data = TrainingConfig.GetCurrentTrainingData();
            Send("training_finished", BuildTrainingParameters(data, finishedState, score));
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TaskFinished: {e.Message}");
        }
    }

    public static void TrainingStarted(TrainingConfigData trainingConfigData, TrainingStartKind startKind)
    {
        try
        {
            // A null config returns before the flag is raised, so no start is recorded and a later
            // quit sends nothing.
            if (trainingConfigData == null)
                return;

            var data = BuildTrainingParameters(trainingConfigData);
            data["startKind"] = startKind.ToString();

            // Raised only after the parameters were built without throwing; if building fails, the
            // flag keeps its previous value.
            _trainingInProgress = true;
            Send("training_started", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TrainingStarted: {e.Message}");
        }
    }

    public static void GeneratedLevelLoadFailed(GeneratedLevelLoadException failure)
    {
        try
        {
            // A null failure throws while this dictionary is built and ends in the catch below, so
            // only a log line results.
            var data = new Dictionary<string, object>
            {
                { "trainingName", failure.trainingKey },
                { "requestedLevel", failure.requestedLevel },
                { "failureReason", failure.failure.ToString() },
                { "configPath", failure.configPath },
            };
            // missingOrInvalidKey appears only when the failure carries a non-empty key.
            if (!string.IsNullOrEmpty(failure.key))
                data.Add("missingOrInvalidKey", failure.key);

            Send("generated_level_load_failed", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.GeneratedLevelLoadFailed: {e.Message}");
        }
    }

    /// <summary>
    /// Reconciles a player quitting the app mid-training. '_trainingInProgress' is raised by
    /// 'TrainingStarted' and cleared by 'TaskFinished', so it only stays set while a training
    /// run is still unresolved. No-op otherwise (menu quit, or a run that already finished).
    /// </summary>
    public static void TrainingAbandonedOnQuit()
    {
        if (!_trainingInProgress)
            return;

        // The finish is reported with the default score of 0, and TaskFinished clears the flag so
        // this fires once per run.
        TaskFinished(TaskFinishedState.applicationClosed);
    }

    public static void TaskAfterwardsDecision(TaskFinishedState finishedState, int score, bool levelChangeAvailable)
    {
        try
        {
            // Sends the same parameters as training_finished plus levelChangeAvailable; the
            // in-progress flag is left untouched.
            var data = BuildTrainingParameters(TrainingConfig.GetCurrentTrainingData(), finishedState, score);
            data["levelChangeAvailable"] = levelChangeAvailable;
            Send("training_afterwards_decision", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TaskAfterwardsDecision: {e.Message}");
        }
    }

    public static void TrainingProgressed(TrainingConfigData trainingData, TrainingProgressionOutcome outcome, int score)
    {
        try
        {
            // RankNumber returns 0 when a rank cannot be resolved, so an unknown previous rank
            // followed by a known new rank (0 to 2) counts as a rank-up.
            int previousRank = RankNumber(outcome.previousHighestUnlockedLevel);
            int newRank = RankNumber(outcome.newHighestUnlockedLevel);
            bool rankUp = newRank > previousRank;

            // The counters are updated before the parameters are built, so sessionUnlocks and
            // sessionRankUps in this event already include this progression.
            if (outcome.UnlockedNewLevel)
            {
                _sessionUnlocks++;
                _unlockStreak++;
            }
            else
            {
                _unlockStreak = 0;
            }
            if (rankUp)
                _sessionRankUps++;

            // The base builder sets trainingLevel, highestUnlockedLevel, trainingRank and
            // levelGenerated from the config; the lines below overwrite them with the outcome's
            // completed level and pre-progression values.
            var data = BuildTrainingParameters(trainingData);
            data["trainingLevel"] = outcome.completedLevel;
            data["levelGenerated"] = GeneratedLevelCalculator.IsGeneratedLevel(outcome.completedLevel);
            data["highestUnlockedLevel"] = outcome.previousHighestUnlockedLevel;
            data["trainingRank"] = previousRank;
            data["trainingScore"] = score;
            data["progressionOutcome"] = ProgressionOutcomeLabel(outcome);
            data["newHighestUnlockedLevel"] = outcome.newHighestUnlockedLevel;
            data["newTrainingRank"] = newRank;
            data["rankUp"] = rankUp;
            data["unlockStreak"] = _unlockStreak;
            Send("training_progression", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TrainingProgressed: {e.Message}");
        }
    }

    /// <summary>
    /// Session counters and the unlocked total go on every training event; the per-title fields are
    /// added only when TrainingProgression.AppliesTo accepts the config.
    /// </summary>
    static void AppendProgressionParameters(Dictionary<string, object> parameters, TrainingConfigData data)
    {
        parameters["sessionUnlocks"] = _sessionUnlocks;
        parameters["sessionRankUps"] = _sessionRankUps;
        parameters["totalLevelsUnlocked"] = TotalLevelsUnlocked();

        if (!TrainingProgression.AppliesTo(data))
            return;

        parameters["highestUnlockedLevel"] = data.highestUnlockedLevel;
        parameters["trainingRank"] = RankNumber(data.highestUnlockedLevel);
        parameters["levelGenerated"] = GeneratedLevelCalculator.IsGeneratedLevel(data.level);
    }

    /// <summary>
    /// Sums highestUnlockedLevel minus 1 over standard configs whose title has levels, clamped at 0
    /// per title: titles at 4 and 1 add 3 and 0. Null configs and titles are skipped.
    /// </summary>
    static int TotalLevelsUnlocked()
    {
        int total = 0;
        foreach (var config in FirebaseTrainingConfigs.GetConfigs(TrainingConfigType.Standard))
        {
            var title = config?.trainingTitle;
            if (title != null && title.HasLevels)
                total += Math.Max(0, config.highestUnlockedLevel - 1);
        }
        return total;
    }

    /// <summary>
    /// Returns the 1-based position of the decided rank in the rank list, for example 3 for the
    /// third entry, or 0 when the table cannot load, the decision is not a TrainingProgressionRank,
    /// or that instance is not in the list by reference.
    /// </summary>
    static int RankNumber(int highestUnlockedLevel)
    {
        if (_ranks == null)
            _ranks = TrainingProgressionRankSO.Load();
        if (_ranks == null)
            return 0;

        if (!(_ranks.Decide(highestUnlockedLevel).currentRank is TrainingProgressionRank current))
            return 0;

        for (int i = 0; i < _ranks.Ranks.Count; i++)
        {
            if (ReferenceEquals(_ranks.Ranks[i], current))
                return i + 1;
        }
        return 0;
    }

    static string ProgressionOutcomeLabel(TrainingProgressionOutcome outcome)
    {
        // Checked in priority order, so a progression that both unlocks and levels up is labelled
        // "unlock".
        if (outcome.UnlockedNewLevel)
            return "unlock";
        if (outcome.LeveledUp)
            return "up";
        if (outcome.LeveledDown)
            return "down";
        return "stay";
    }
}

#endregion Player Training
#region Player Others

public static partial class AnalyticsUg
{
    public static void RoutineDayFinished(DailyRoutine routine)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "routineTasksTotal", routine.TotalTasksCount() },
                { "routineTasksDone", routine.CompletedTasksCount() },
                { "routineSkill", routine.RoutineSkill.ToString() },
            };
            Send("routine_finished", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.RoutineDayFinished: {e.Message}");
        }
    }
}

#endregion Player Others
#region UI

public static partial class AnalyticsUg
{
    /// <summary>
    /// The three tutorial methods share the tutorial_progress event and differ only in
    /// tutorialPhase; only the step phase carries an index.
    /// </summary>
    public static void TutorialStart(string tutorialName)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "tutorialName", tutorialName },
                { "tutorialPhase", "start" },
            };
            Send("tutorial_progress", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TutorialStart: {e.Message}");
        }
    }

    public static void TutorialStep(string tutorialName, int stepIndex)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "tutorialName", tutorialName },
                { "tutorialPhase", "step" },
                { "tutorialStepIndex", stepIndex },
            };
            Send("tutorial_progress", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TutorialStep: {e.Message}");
        }
    }

    public static void TutorialComplete(string tutorialName)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "tutorialName", tutorialName },
                { "tutorialPhase", "complete" }
            };
            Send("tutorial_progress", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TutorialComplete: {e.Message}");
        }
    }

    /// <summary>
    /// UiClick, TutorialUiClick and SettingsPopUp all send ui_click and can be told apart only by
    /// the extra keys each one adds.
    /// </summary>
    public static void UiClick(string name)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "elementName", name }
            };
            Send("ui_click", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.UiClick: {e.Message}");
        }
    }

    public static void TutorialUiClick(string name, string tutorialName)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "elementName", name },
                { "tutorialName", tutorialName }
            };
            Send("ui_click", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TutorialUiClick: {e.Message}");
        }
    }

    public static void KeybindsImported()
    {
        try
        {
            Send("settings_keys_imported");
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.KeybindsImported: {e.Message}");
        }
    }

    /// <summary>
    /// The three filter methods all funnel into training_filter_changed and set filterKind to
    /// "type", "skill" or "mode".
    /// </summary>
    public static void FilterType(string name, TrainingTaskV2 taskType)
    {
        try
        {
            SendFilterChanged("type", TrainingTypeLabel(taskType));
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.FilterType: {e.Message}");
        }
    }

    public static void FilterSkill(string name, TrainingSkillFlags taskSkill)
    {
        try
        {
            SendFilterChanged("skill", taskSkill.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.FilterSkill: {e.Message}");
        }
    }

    public static void FilterMode(string name, TaskModes taskMode)
    {
        try
        {
            SendFilterChanged("mode", taskMode.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.FilterMode: {e.Message}");
        }
    }

    public static void SettingsPopUp(string name, bool hasClosed, OpenAndCloseSettingsMethod methodOfClosing)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "elementName", name },
                { "state", hasClosed? "Closed": "Open" },
                { "buttonPressed", methodOfClosing.ToString() },
            };
            Send("ui_click", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.SettingsPopUp: {e.Message}");
        }
    }

    public static void TrainingButtonPressed(string buttonName, TrainingConfigData trainingConfigData)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "buttonName", buttonName },
                { "trainingName", EasingUtil.GetBaseTrainingKey(trainingConfigData.trainingTitle.trainingKey).ToString() },
                { "trainingType", TrainingTypeLabel(trainingConfigData.trainingTitle.trainingTaskV2) }
            };
            Send("training_setup_interaction", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TrainingButtonPressed: {e.Message}");
        }
    }


    public static void SetObjectState(string objectName, string state)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "objectName", objectName },
                { "state", state }
            };
            Send("object_state", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.SetObjectState: {e.Message}");
        }
    }

    /// <summary>
    /// Surfaces whose trial CTA was already sent for the current user; cleared by SetUserId.
    /// </summary>
    static readonly HashSet<PaywallSource> _trialCtaSurfacesShown = new HashSet<PaywallSource>();

    public static void TrialCtaShown(PaywallSource offerSurface)
    {
        try
        {
            // HashSet.Add returns false for a surface already in the set, so each surface sends
            // trial_cta_shown at most once until the next SetUserId.
            if (!_trialCtaSurfacesShown.Add(offerSurface))
                return;

            var data = new Dictionary<string, object>
            {
                { "offerSurface", offerSurface.ToString() },
            };
            Send("trial_cta_shown", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.TrialCtaShown: {e.Message}");
        }
    }

    public static void PaywallShown(PaywallSource source, PaywallType type, TrainingConfigData trainingContext = null)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "paywallSource", source.ToString() },
                { "paywallType", type.ToString() }
            };
            // trainingName is included only when a training context is passed.
            if (trainingContext != null){
                data.Add("trainingName", EasingUtil.GetBaseTrainingKey(trainingContext.trainingTitle.trainingKey).ToString());
            }
            Send("paywall_shown", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.PaywallShown: {e.Message}");
        }
    }

    public static void CheckoutStarted(MonthlySubscriptionPriceData priceData, bool viaTrialOffer = false)
    {
        try
        {
            // Shares the checkout_started event name with the coaching overload; productKind
            // "subscription" and the plan fields tell the two apart.
            var data = new Dictionary<string, object>
            {
                { "productKind", "subscription" },
                { "priceKey", priceData.priceKey },
                { "planInterval", priceData.interval },
                { "planIntervalAmount", priceData.intervalAmount },
                { "totalPrice", priceData.totalPrice },
                { "planDiscount", priceData.discount },
                { "planBestValue", priceData.bestValue },
                { "viaTrialOffer", viaTrialOffer },
            };
            Send("checkout_started", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.CheckoutStarted: {e.Message}");
        }
    }

    /// <summary>
    /// One-time coaching purchase started -- mirrors the subscription overload above so both
    /// checkout funnels read the same way.
    /// </summary>
    public static void CheckoutStarted(CoachingOfferData offerData)
    {
        try
        {
            // Carries only productKind, priceKey and totalPrice; the plan-interval fields of the
            // subscription overload are absent.
            var data = new Dictionary<string, object>
            {
                { "productKind", "coaching" },
                { "priceKey", offerData.PriceKey },
                { "totalPrice", offerData.Price },
            };
            Send("checkout_started", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.CheckoutStarted: {e.Message}");
        }
    }

    public static void SubscriptionPortalOpened(SubscriptionHandler.PaymentMethod paymentPlatform)
    {
        try
        {
            var data = new Dictionary<string, object>
            {
                { "paymentPlatform", paymentPlatform.ToString() }
            };
            Send("subscription_portal_opened", data);
        }
        catch (Exception e)
        {
            Debug.LogError($"AnalyticsUg.SubscriptionPortalOpened: {e.Message}");
        }
    }
}

#endregion UI
#region Helpers

public static partial class AnalyticsUg
{
    static Dictionary<string, object> BuildTrainingParameters(TrainingConfigData data)
    {
        // trainingName and trainingMode both come from the title's training key through
        // EasingUtil, and trainingType goes through TrainingTypeLabel.
        var parameters = new Dictionary<string, object>
        {
            { "trainingName", EasingUtil.GetBaseTrainingKey(data.trainingTitle.trainingKey).ToString() },
            { "trainingLevel", data.level },
            { "trainingMode", EasingUtil.GetTaskMode(data.trainingTitle.trainingKey).ToString() },
            { "trainingType", TrainingTypeLabel(data.trainingTitle.trainingTaskV2) },
            { "trainingSource", data.trainingSource.ToString() },
        };
        // championUsed is present only when the config has a champion asset.
        if (data.championSO != null){
            parameters.Add("championUsed", data.championSO.keyName);
        }
        // Added last, so session counters and, where progression applies, highestUnlockedLevel,
        // trainingRank and levelGenerated appear on every event built here.
        AppendProgressionParameters(parameters, data);
        return parameters;
    }

    static Dictionary<string, object> BuildTrainingParameters(TrainingConfigData data, TaskFinishedState finishedState, int score)
    {
        // Finish events layer the finish state and score over the base parameters; with
        // TaskAfterwardsDecision, the same keys come out.
        var parameters = BuildTrainingParameters(data);
        parameters["trainingFinishType"] = finishedState.ToString();
        parameters["trainingScore"] = score;
        return parameters;
    }

    static void SendFilterChanged(string filterKind, string value)
    {
        var data = new Dictionary<string, object>
        {
            { "filterKind", filterKind },
            { "value", value },
        };
        Send("training_filter_changed", data);
    }

    static string TrainingTypeLabel(TrainingTaskV2 trainingType)
    {
        // The _MAX value is reported as "Test"; every other value is reported by its enum name.
        return trainingType == TrainingTaskV2._MAX ? "Test" : trainingType.ToString();
    }
}

#endregion Helper
