// Test setup: one fresh data folder for the Firebase and Unity stand-ins per run (their services are process-wide
// singletons, so the tests run one at a time), signed-in accounts, and the game's training definitions in Resources.
using System.Runtime.CompilerServices;
using Firebase.Auth;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class StandIns
{
    /// <summary>Beside the test assembly, emptied at the start of each run (the test host ends without an exit event).</summary>
    static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "stand-in-data");
    static bool _definitionsLoaded;

    [ModuleInitializer]
    internal static void UseFreshFolder()
    {
        if (Directory.Exists(Folder))
            Directory.Delete(Folder, true);
        Environment.SetEnvironmentVariable("FIREBASE_STANDIN_DATA", Path.Combine(Folder, "firebase"));
        Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", Path.Combine(Folder, "unity"));
    }

    /// <summary>Registers a new local account, signs it in and makes it the game's player.</summary>
    public static async Task<FirebaseUser> SignInNewAccount()
    {
        AuthResult result = await FirebaseAuth.DefaultInstance.CreateUserWithEmailAndPasswordAsync($"player-{Guid.NewGuid():N}@test.local", "secret-123");
        PlayerDB.PLAYER_KEY = result.User.UserId;
        return result.User;
    }

    /// <summary>Resources/TrainingDefinitions, as the game loads it through TrainingDatabase.</summary>
    public static void LoadTrainingDefinitions()
    {
        if (_definitionsLoaded)
            return;
        TrainingDefinitionsList list = ScriptableObject.CreateInstance<TrainingDefinitionsList>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TrainingDefinitions.json")), list);
        FrameLoop.RegisterResource("TrainingDefinitions", list);
        _definitionsLoaded = true;
    }
}
