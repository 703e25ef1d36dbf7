/// <summary>
/// Names the Firestore collections, subcollections and documents the game reads and writes, as
/// string constants plus a few paths computed on access. Top-level names that carry
/// FIREBASE_COLLECTIONS_VERSION all move together when that prefix changes, while the other names,
/// including the per-user subcollections and documents, are used as they stand. The computed
/// properties join segments with '/' and read PlayerDB.PLAYER_KEY or
/// SubscriptionHandler.ContentCreator each time they are used, so they follow the current player or
/// creator.
/// </summary>
public static class FirestoreCollections
{
    /// <summary>
    /// Prepended to several top-level names, e.g. "v3_" + "Users" gives "v3_Users", the parent of
    /// the personal save-state path.
    /// </summary>
    public const string FIREBASE_COLLECTIONS_VERSION = "v3_";

    public const string TRAININGS_COLLECTION = FIREBASE_COLLECTIONS_VERSION + "Trainings";
    public const string USED_CHAMPIONS_COLLECTION = FIREBASE_COLLECTIONS_VERSION + "UsedChampions";
    public const string USERS_TUTORIAL_COLLECTION = FIREBASE_COLLECTIONS_VERSION + "Tutorials";
    public const string USERS_COLLECTION = FIREBASE_COLLECTIONS_VERSION + "Users";
    public const string ROUTINES_COLLECTION = FIREBASE_COLLECTIONS_VERSION + "WeeklyRoutines";
    /// <summary>
    /// Names from here on have no version prefix; CustomSaveStates, for one, is used under
    /// v3_Users/{playerKey} by the Firestore save-state backend.
    /// </summary>
    public const string ROUTINES_HISTORY_SUB_COLLECTION = "WeeklyRoutinesHistory";
    public const string USERS_SETTINGS_COLLECTION = "Settings";
    public const string USERS_CUSTOM_SAVE_STATES_COLLECTION = "CustomSaveStates";
    /// <summary>Shared community feed of player-published custom save states (not per-user).</summary>
    public const string CUSTOM_SAVE_STATES_COMMUNITY_COLLECTION = FIREBASE_COLLECTIONS_VERSION + "CustomCommunitySaves";
    public const string USERS_PERFORMANCE_COLLECTION = "Performance";
    /// <summary>
    /// Same string as USERS_SETTINGS_COLLECTION; one names a collection, the other a document.
    /// </summary>
    public const string USERS_SETTINGS_DOCUMENT = "Settings";
    public const string USERS_EVALUATIONS_DOCUMENT = "Evaluation";
    public const string USERS_EVALUATIONS_HISTORY_COLLECTION = "EvaluationsHistory";
    public const string USERS_NOTIFICATION_COLLECTION = "Notifications";
    public const string USERS_NOTIFICATION_HISTORY_DOCUMENT = "NotificationsHistory";
    public const string USERS_RESULTS_SUBCOLLECTION = "Results";
    public const string USERS_STATS_SUBCOLLECTION = "Stats";
    public const string STATS_OVERVIEW_DOCUMENT = "overview";
    public const string STATS_SKILLS_DOCUMENT = "skills";
    public const string STATS_CALENDAR_DOC_PREFIX = "calendar_";
    public const string PRE_REGISTER_COLLECTION = "PreRegisters";
    public const string WEB_USERS_COLLECTION = "WebUsers";
    public const string HEALTH_COLLECTION = "Tips/Health";
    public const string WEB_GUIDES = "WebGuides";
    public const string SOFTWARE_COLLECTION = "SoftwareStatus";
    public const string USERNAMES_COLLECTION = "UsedUsernames";
    public const string USERS_HEALTH_COLLECTION = "UserHealth";
    public const string USERS_VIDEOGUIDE_COLLECTION = "UserVideoguides";
    public const string SUBSCRIPTIONS_COLLECTION = "UserSubscriptions";
    public const string LEAGUE_GAMES_COLLECTION = "LolGames_v1";
    public const string DISCORD_USERS_COLLECTION = "DiscordUsers_v1";
    public const string AD_TRACKING_COLLECTION = "AdTracking";
    public const string CONTENT_CREATORS_COLLECTION = "ContentCreators";
    public const string CC_VIDEOGUIDES_SUBCOLLECTION = "Videoguides";
    public const string GUIDES_COLLECTION = FIREBASE_COLLECTIONS_VERSION + "Guides";
    public const string GUIDE_CHAPTERS_SUBCOLLECTION = "chapters";
    public const string GUIDE_CONTENT_ELEMENTS_SUBCOLLECTION = "contentElements";
    public const string SOFTWARE_URLS = "SoftwareURLs";
    public const string CHALLENGE_COLLECTION = "Challenges";
    public const string ACHIEVEMENTS_SUBCOLLECTION = "Achievements";
    public const string DAILY_MISSIONS_SUBCOLLECTION = "DailyMissions";
    public const string UG_REWARDS_SUBCOLLECTION = "UgRewards";
    public const string PURCHASES_COLLECTION = "Purchases";
    public const string RESULTS_DUMPSTER_COLLECTION = "ResultsDumpster";
    public const string ECOMMERCE_COLLECTION = "Ecommerce";
    public const string ECOMMERCE_DOCUMENT = "Ecommerce";
    public const string ECOMMERCE_PRODUCTS_SUBCOLLECTION = "Products";
    public const string SUBSCRIPTION_PRICES_COLLECTION = "PricesTable_v2.0";
    public const string TRAINING_SUBCOLLECTION = "Training";
    /// <summary>
    /// Live and dev champion collections; ALL_CHAMPIONS_COLLECTION below is fixed to the live one
    /// at compile time.
    /// </summary>
    public const string ALL_CHAMPIONS_COLLECTION_LIVE = "Champions";
    public const string ALL_CHAMPIONS_COLLECTION_DEV = "ChampionsDev";
    public const string TRAINING_SHOWCASE_VIDEOS_COLLECTION = "TrainingsShowcase";
    public const string USERS_TRAINING_PRIORITIES_DOCUMENT = "TrainingPriorities";
    public const string FAVOURITES_KEY = "Favourites";

    //LIVE DATA:
    public static string USER_ROUTINE_TRAININGS_CONFIGS_COLLECTION => ROUTINES_COLLECTION + "/" + PlayerDB.PLAYER_KEY + "/TrainingConfig";
    /// <summary>
    /// Evaluated on each read, so with player key K it yields "v3_Users/K/TrainingConfig"; the
    /// routine variant above has the same shape under v3_WeeklyRoutines.
    /// </summary>
    public static string USER_STANDARD_TRAININGS_CONFIG_COLLECTION => USERS_COLLECTION + "/" + PlayerDB.PLAYER_KEY + "/TrainingConfig";
    public const string ALL_CHAMPIONS_COLLECTION = ALL_CHAMPIONS_COLLECTION_LIVE;

    /// <summary>
    /// Built from the Live prefix and the development version constant; both version constants hold
    /// the same string, so this equals FirestoreTrainingsCollections.TRAININGS_SO_COLLECTION_LIVE.
    /// Being const, it does not follow RuntimeCollectionVersion.
    /// </summary>
    public const string TRAININGS_SO_COLLECTION = "TrainingsUG_Live/" + FirestoreTrainingsCollections.TRAININGS_DEVELOPMENT_COLLECTION_VERSION + "/Trainings";
    public const string TRAININGS_STATUS_COLLECTION = "TrainingsUG_Live/" + FirestoreTrainingsCollections.TRAININGS_DEVELOPMENT_COLLECTION_VERSION + "/Status";

    /// <summary>
    /// Reads SubscriptionHandler.ContentCreator at each access and places it between
    /// ContentCreators and Videoguides.
    /// </summary>
    public static string CONTENT_CREATOR_VIDEOGUIDES_PATH => CONTENT_CREATORS_COLLECTION + "/" + SubscriptionHandler.ContentCreator + "/" + CC_VIDEOGUIDES_SUBCOLLECTION;
}
