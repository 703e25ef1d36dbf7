/*
 * Tracks the player's subscription from a Firestore document keyed by the player key.
 * LoadSubscription starts a snapshot listener and waits for the first status-change event. Each
 * snapshot, initial or later, is deserialized into a fresh SubscriptionData and the loading status
 * is set. The state is then recomputed against a timestamp from TimestampIp, and
 * OnSubscriptionStatusChanged is raised with whether the subscription is valid. Callers read the
 * cached state synchronously, while remaining-time queries fetch a new timestamp each time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

using Debug = UnityEngine.Debug;

public static class SubscriptionHandler
{
	/// <summary>
	/// Holds the values read from one subscription document; only Source can be changed after
	/// loading.
	/// </summary>
	private class SubscriptionData : IFSSerializable
	{
		private string _contentCreator = "";

		private readonly LongSecure _subscriptionEnd = new(0L);

		private readonly LongSecure _freeTrialEnd = new(0L);

		private PaymentMethod _source;

		private bool _isTrial;

		public string ContentCreator => _contentCreator;

		public long SubscriptionEnd => _subscriptionEnd.Value;

		public bool IsTrial => _isTrial;

		public long FreeTrialEnd => _freeTrialEnd.Value;

		public PaymentMethod Source
		{
			get
			{
				return _source;
			}
			set
			{
				_source = value;
			}
		}

		public void Serialize(Dictionary<string, object> fs)
		{
		}

		public void Deserialize(Dictionary<string, object> fs)
		{
			_contentCreator = FSConverter.ToString("contentCreator", fs, "", false);
			_subscriptionEnd.Value = FSConverter.ToLong("subscriptionEnd", fs, 0L, true);
			_source = FSConverter.ToEnum("source", fs, PaymentMethod.Unknown, true);
			_isTrial = FSConverter.ToBool("isTrial", fs, false, false);
			_freeTrialEnd.Value = FSConverter.ToLong("freeTrialEnd", fs, 0L, false);
		}
	}

	public enum PaymentMethod
	{
		Unknown = 0,
		Shopify = 1,
		PayPal = 2,
		Stripe = 3
	}

	private enum SubscriptionLoadingDataStatus
	{
		Loaded = 0,
		Failed = 1,
		NotLoaded = 2
	}

	private const SubscriptionState DEFAULT_SUB_STATE = SubscriptionState.NoSubscription;

	private const SubscriptionLoadingDataStatus DEFAULT_SUB_LOADING_STATUS = SubscriptionLoadingDataStatus.NotLoaded;

	public static Delegates.VoidBoolDelegate OnSubscriptionStatusChanged;

	private static SubscriptionData _subscriptionData = null;

	/// <summary>
	/// Loaded only after a snapshot that existed and deserialized without error; Failed after a
	/// missing document or an exception.
	/// </summary>
	private static SubscriptionLoadingDataStatus _subscriptionLoadingLoadedDataStatus = SubscriptionLoadingDataStatus.NotLoaded;

	/// <summary>
	/// Cached state, changed only by LoadSubscriptionValues and ToggleSub.
	/// </summary>
	private static SubscriptionState _subscriptionState = SubscriptionState.NoSubscription;

	public static SubscriptionState SubscriptionState => _subscriptionState;

	public static string ContentCreator => _subscriptionData?.ContentCreator;

	private static async Task<SubscriptionState> GetSubscriptionState()
	{
		// Any load status other than Loaded, including a missing document, yields NoSubscription
		// rather than Expired.
		if (_subscriptionLoadingLoadedDataStatus != SubscriptionLoadingDataStatus.Loaded)
		{
			return SubscriptionState.NoSubscription;
		}
		SubscriptionState result = SubscriptionState.NoSubscription;
		var remainingSubscriptionTimeSpan = await GetRemainingSubscriptionTimeSpan();
		// Zero or negative remaining time counts as Expired, so a subscription ending exactly now
		// is already expired.
		if ((double)remainingSubscriptionTimeSpan.TotalSeconds <= 0.0)
		{
			result = SubscriptionState.Expired;
		}
		else
		{
			result = SubscriptionState.Valid;
		}
		return result;
	}

	public static bool HasValidSubscription()
	{
		return _subscriptionState == SubscriptionState.Valid;
	}

	public static async Task<TimeSpan> GetRemainingSubscriptionTimeSpan()
	{
		if (_subscriptionData == null)
		{
			return TimeSpan.Zero;
		}
		// Both sides are converted with TimestampIp and subtracted as DateTime values, so the
		// result is negative once the end has passed.
		DateTimeOffset now = TimestampIp.TimestampToDateTimeOffset(await TimestampIp.GetTimestamp());
		return TimestampIp.TimestampToDateTimeOffset(_subscriptionData.SubscriptionEnd).DateTime - now.DateTime;
	}

	public static DateTimeOffset GetSubscriptionEndDate()
	{
		if (_subscriptionData == null)
		{
			return DateTimeOffset.MinValue;
		}
		return TimestampIp.TimestampToDateTimeOffset(_subscriptionData.SubscriptionEnd);
	}

	public static bool IsTrialSubscription()
	{
		// A trial flag only counts while the cached state is Valid.
		return HasValidSubscription() && _subscriptionData != null && _subscriptionData.IsTrial;
	}

	public static async Task<TimeSpan> GetRemainingTrialTimeSpan()
	{
		if (_subscriptionData == null || !_subscriptionData.IsTrial)
		{
			return TimeSpan.Zero;
		}
		// A FreeTrialEnd of 0 or less falls back to the subscription end, so a trial without its
		// own end value counts down to the subscription end.
		long trialEnd = ((_subscriptionData.FreeTrialEnd > 0) ? _subscriptionData.FreeTrialEnd : _subscriptionData.SubscriptionEnd);
		return TimestampIp.TimestampToDateTimeOffset(trialEnd).DateTime - TimestampIp.TimestampToDateTimeOffset(await TimestampIp.GetTimestamp()).DateTime;
	}

	public static PaymentMethod GetSubscriptionSource()
	{
		return _subscriptionData?.Source ?? PaymentMethod.Unknown;
	}

	private static async Task LoadSubscriptionValues(DocumentSnapshot snapshot)
	{
		Debug.Log(">>>Subscription Handler: Loading Subscription Values.");
		try
		{
			// A null or non-existent snapshot marks loading as Failed and drops earlier data.
			if (snapshot != null && snapshot.Exists)
			{
				Dictionary<string, object> dictionary = snapshot.ToDictionary();
				// A new object is built for each snapshot, so fields absent from a later document
				// do not keep older values.
				_subscriptionData = new SubscriptionData();
				_subscriptionData.Deserialize(dictionary);
				Debug.Log(">>>SubscriptionHandler: Subscription Loaded Correctly.");
				// This log reads SubscriptionEnd as Unix seconds.
				Debug.Log($">>>SubscriptionHandler: Subscription end date: {DateTimeOffset.FromUnixTimeSeconds(_subscriptionData.SubscriptionEnd)}");
				_subscriptionLoadingLoadedDataStatus = SubscriptionLoadingDataStatus.Loaded;
			}
			else
			{
				Debug.Log(">>>SubscriptionHandler: Subscription document not found.");
				_subscriptionLoadingLoadedDataStatus = SubscriptionLoadingDataStatus.Failed;
				_subscriptionData = null;
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(">>>SubscriptionHandler: Subscription Deserialization failed.");
			Debug.LogError(">>>SubscriptionHandler: " + ex.Message + " | Trace: " + ex.StackTrace);
			_subscriptionData = null;
			_subscriptionLoadingLoadedDataStatus = SubscriptionLoadingDataStatus.Failed;
		}
		// The state is recomputed and the event raised after the success, missing-document and
		// exception paths alike, so a failed load still releases anyone waiting in
		// LoadSubscription.
		_subscriptionState = await GetSubscriptionState();
		Debug.Log(">>>SubscriptionHandler: Loaded subscription");
		OnSubscriptionStatusChanged?.Invoke(HasValidSubscription());
	}

	public static async Task LoadSubscription()
	{
		// The listener stays registered after the first snapshot, so later changes to the document
		// reload the values and raise the event again.
		FirebaseFirestore.DefaultInstance.Collection("UserSubscriptions").Document(PlayerDB.PLAYER_KEY)
			.Listen(OnSnapshotReloaded);
		await TaskAwaitingForSubscriptionLoadedEvent();
	}

	private static async void OnSnapshotReloaded(DocumentSnapshot snapshot)
	{
		Debug.Log(">>>SubscriptionHandler: Subscription snapshot arrived.");
		// Yields first so the load runs as a continuation rather than inside the listener
		// callback.
		await Task.Yield();
		await LoadSubscriptionValues(snapshot);
	}

	private static async Task TaskAwaitingForSubscriptionLoadedEvent()
	{
		Debug.Log(">>>SubscriptionHandler: Subscribing task to Subscription Loaded Event...");
		var taskCompletionSource = new TaskCompletionSource<bool>();
		// The handler is added before awaiting, so the first event raised after this point
		// completes the task, including one raised by ToggleSub. The handler then removes itself,
		// and TrySetResult ignores any further completion.
		OnSubscriptionStatusChanged += Execute;
		await taskCompletionSource.Task;
		Debug.Log(">>>SubscriptionHandler: Task awaiting Subscription Loaded is Completed.");
		void Execute(bool argument)
		{
			taskCompletionSource.TrySetResult(result: true);
			OnSubscriptionStatusChanged -= Execute;
		}
	}

	public static void ToggleSub()
	{
		// Flips between Valid and NoSubscription, with Expired also becoming Valid; the stored
		// data is untouched, so end dates and trial flags still come from the last load.
		_subscriptionState = ((_subscriptionState != SubscriptionState.Valid) ? SubscriptionState.Valid : SubscriptionState.NoSubscription);
		Debug.Log(">>>SubscriptionHandler: Toggled subscription manually");
		OnSubscriptionStatusChanged?.Invoke(HasValidSubscription());
	}

	public static void SetSubSource(PaymentMethod subSource)
	{
		// Requires loaded data, since _subscriptionData is dereferenced without a null check; no
		// event is raised.
		_subscriptionData.Source = subSource;
		Debug.Log(">>>SubscriptionHandler: Set new source manually");
	}
}
