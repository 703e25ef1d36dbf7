/// <summary>
/// Builds Firestore paths for training data in the form prefix/version/subcollection, where the
/// prefix picks the Dev, Live or Live_Test tree and the subcollection is Trainings or Status. The
/// const paths fix the version at compile time, the WithTag helpers take any tag in its place, and
/// RuntimeCollectionVersion is a plain static field that can be reassigned while the game runs.
/// TRAININGS_COLLECTION_PREFIX always gives the Live prefix and TRAININGS_COLLECTION_VERSION reads
/// the runtime field on every access.
/// </summary>
public static class FirestoreTrainingsCollections
{
    public enum FirestoreMode
    {
        Development = 0,
        Live = 1
    }

    public const FirestoreMode FIRESTORE_MODE = FirestoreMode.Live;

    private const string TRAININGS_SO_SUBCOLLECTION = "Trainings";
    private const string TRAININGS_STATUS_SUBCOLLECTION = "Status";

    // DEVELOPMENT:
    public const string TRAININGS_SO_COLLECTION_DEVELOPMENT_PREFIX = "TrainingsUG_Dev";
    /// <summary>
    /// Middle segment of the development paths, e.g. TRAININGS_STATUS_COLLECTION_DEVELOPMENT is
    /// "TrainingsUG_Dev/" + this + "/Status".
    /// </summary>
    public const string TRAININGS_DEVELOPMENT_COLLECTION_VERSION = "26.11.2";
    public const string TRAININGS_SO_COLLECTION_DEVELOPMENT = TRAININGS_SO_COLLECTION_DEVELOPMENT_PREFIX + "/" + TRAININGS_DEVELOPMENT_COLLECTION_VERSION + "/" + TRAININGS_SO_SUBCOLLECTION;
    public const string TRAININGS_STATUS_COLLECTION_DEVELOPMENT = TRAININGS_SO_COLLECTION_DEVELOPMENT_PREFIX + "/" + TRAININGS_DEVELOPMENT_COLLECTION_VERSION + "/" + TRAININGS_STATUS_SUBCOLLECTION;

    // LIVE:
    public const string TRAININGS_SO_COLLECTION_LIVE_PREFIX = "TrainingsUG_Live";
    public const string TRAININGS_LIVE_COLLECTION_VERSION = "26.11.2";
    public const string TRAININGS_SO_COLLECTION_LIVE = TRAININGS_SO_COLLECTION_LIVE_PREFIX + "/" + TRAININGS_LIVE_COLLECTION_VERSION + "/" + TRAININGS_SO_SUBCOLLECTION;
    public const string TRAININGS_STATUS_COLLECTION_LIVE = TRAININGS_SO_COLLECTION_LIVE_PREFIX + "/" + TRAININGS_LIVE_COLLECTION_VERSION + "/" + TRAININGS_STATUS_SUBCOLLECTION;

    //> THESE CONSTANTS ALLOW TO QUICK TEST NON-PUBLISHED DATA:
    private const string TRAININGS_SO_COLLECTION_LIVE_TEST_PREFIX = "TrainingsUG_Live_Test";

    /// <summary>
    /// Live_Test paths reuse the development version constant, not the live one.
    /// </summary>
    public const string TRAININGS_SO_COLLECTION_LIVE_TEST = TRAININGS_SO_COLLECTION_LIVE_TEST_PREFIX + "/" + TRAININGS_DEVELOPMENT_COLLECTION_VERSION + "/" + TRAININGS_SO_SUBCOLLECTION;
    public const string TRAININGS_STATUS_COLLECTION_LIVE_TEST = TRAININGS_SO_COLLECTION_LIVE_TEST_PREFIX + "/" + TRAININGS_DEVELOPMENT_COLLECTION_VERSION + "/" + TRAININGS_STATUS_SUBCOLLECTION;

    /// <summary>
    /// > THESE WITH VERSION TAG FORMAT ARE USED TO TEST SOME VERSIONS WITH OTHERS INSIDE THE SAME COLLECTION TAGS
    /// </summary>
    public static string DevelopmentCollectionWithTag(string tag) => TRAININGS_SO_COLLECTION_DEVELOPMENT_PREFIX + "/" + tag + "/" + TRAININGS_SO_SUBCOLLECTION;
    public static string TrainingStatusDevCollectionWithTag(string tag) => TRAININGS_SO_COLLECTION_DEVELOPMENT_PREFIX + "/" + tag + "/" + TRAININGS_STATUS_SUBCOLLECTION;
    /// <summary>
    /// Example: LiveCollectionWithTag("x") gives "TrainingsUG_Live/x/Trainings"; the tag is
    /// inserted as given, with no check.
    /// </summary>
    public static string LiveCollectionWithTag(string tag) => TRAININGS_SO_COLLECTION_LIVE_PREFIX + "/" + tag + "/" + TRAININGS_SO_SUBCOLLECTION;
    public static string TrainingStatusLiveCollectionWithTag(string tag) => TRAININGS_SO_COLLECTION_LIVE_PREFIX + "/" + tag + "/" + TRAININGS_STATUS_SUBCOLLECTION;
    public static string LiveTestCollectionWithTag(string tag) => TRAININGS_SO_COLLECTION_LIVE_TEST_PREFIX + "/" + tag + "/" + TRAININGS_SO_SUBCOLLECTION;
    public static string TrainingStatusLiveTestCollectionWithTag(string tag) => TRAININGS_SO_COLLECTION_LIVE_TEST_PREFIX + "/" + tag + "/" + TRAININGS_STATUS_SUBCOLLECTION;

    public static string TRAININGS_COLLECTION_PREFIX => TRAININGS_SO_COLLECTION_LIVE_PREFIX;
    public static string TRAININGS_COLLECTION_VERSION => RuntimeCollectionVersion;
    /// <summary>
    /// Starts at the live version; assigning it redirects every later TRAININGS_COLLECTION_VERSION
    /// read, but not the const paths above or the const training paths in FirestoreCollections.
    /// </summary>
    public static string RuntimeCollectionVersion = TRAININGS_LIVE_COLLECTION_VERSION;
}
