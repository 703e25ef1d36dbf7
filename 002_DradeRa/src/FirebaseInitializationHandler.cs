/*
 * Runs the Firebase dependency check and publishes each stage through a status property that
 * raises OnStatusChanged on every assignment. InitializeFirebase sets Initializing and awaits
 * CheckDependenciesAsync. On Available it turns off Firestore local persistence (only on the first
 * successful call), initializes LoginHandler and sets InitializationSuccessful. Any other
 * dependency status, or an exception, sets InitializationFailed. The final status is also
 * returned, so callers can await the call or listen to the event.
 */
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using System.Threading.Tasks;
using UnityEngine;

public static class FirebaseInitializationHandler
{
    public enum FirebaseInitializationStatus
    {
        /// <summary>
        /// UnInitialized is -1, so the following members count up from 0.
        /// </summary>
        UnInitialized = -1,
        Initializing,
        InitializationSuccessful,
        InitializationFailed
    }

    public static Delegates.VoidTDelegate<FirebaseInitializationStatus> OnStatusChanged;

    private static FirebaseInitializationStatus _initializationStatus = FirebaseInitializationStatus.UnInitialized;
	private static bool _initialized = false;

    public static FirebaseInitializationStatus InitializationStatus
	{
		get { return _initializationStatus; }
		// Private setter: only InitializeFirebase changes the status, and listeners hear every
		// assignment, even one that repeats the same value.
		private set
		{
            _initializationStatus = value;
            OnStatusChanged?.Invoke(_initializationStatus);
        }
	}

    public static async Task<FirebaseInitializationStatus> InitializeFirebase()
	{
		Debug.Log(">>> ================ FirebaseInitializationHandler: Initializing firebase...");

		InitializationStatus = FirebaseInitializationStatus.Initializing;

		try
		{
			DependencyStatus dependencyStatus = await FirebaseApp.CheckDependenciesAsync();

			Debug.Log($">>>{nameof(FirebaseInitializationHandler)}: Initialization finished. Status: {dependencyStatus}");

			if (dependencyStatus == DependencyStatus.Available)
			{
				if (!_initialized)
				{
					FirebaseFirestore.DefaultInstance.Settings.PersistenceEnabled = false;
					_initialized = true;
				}
				LoginHandler.InitializeLoginHandler();
				InitializationStatus = FirebaseInitializationStatus.InitializationSuccessful;
			}
			else
			{
				Debug.LogError($">>>{nameof(FirebaseInitializationHandler)}: Initialization failed.");
                InitializationStatus = FirebaseInitializationStatus.InitializationFailed;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError($">>>{nameof(FirebaseInitializationHandler)}: Initialization failed with exception. Exception Message: {e.Message}\n{e.HelpLink}\n{e.StackTrace}");
            InitializationStatus = FirebaseInitializationStatus.InitializationFailed;
		}

        return InitializationStatus;
	}
}
