/*
 * Writes the player's subscription status into a text field on enable and on each language change.
 * NoSubscription shows a not-found text. Valid and Expired first try a trial countdown, then fall
 * back to the end date or a relative time, depending on the configured display mode. Every time
 * value comes from SubscriptionHandler, which fetches a fresh timestamp for each remaining-time
 * query.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

public class SubscriptionStatusTextUI : MonoBehaviour
{
	private enum DisplayMode
	{
		EndDate = 0,
		RemainingRelative = 1
	}

	[SerializeField]
	private TMP_Text _subscriptionText;

	[SerializeField]
	private DisplayMode _displayMode;

	private void OnEnable()
	{
		UpdateSubscriptionText();
		LocalizationManager.instance.OnChangeLanguage += UpdateSubscriptionText;
	}

	private void OnDisable()
	{
		LocalizationManager.instance.OnChangeLanguage -= UpdateSubscriptionText;
	}

	private async void UpdateSubscriptionText()
	{
		// The state is the handler's cached value, so the text reflects the last load or toggle.
		switch (SubscriptionHandler.SubscriptionState)
		{
		case SubscriptionState.NoSubscription:
			_subscriptionText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.NOT_FOUND");
			break;
		case SubscriptionState.Valid:
			_subscriptionText.text = await GetSubscriptionStateText();
			break;
		case SubscriptionState.Expired:
			_subscriptionText.text = await GetSubscriptionStateText();
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	private async Task<string> GetSubscriptionStateText()
	{
		string text = await GetTrialStatusTextOrNull();
		// A non-null trial text takes precedence over both display modes.
		if (text != null)
		{
			return text;
		}
		switch (_displayMode)
		{
		case DisplayMode.EndDate:
			// Shows only the date part, formatted with the current culture's short date pattern.
			return SubscriptionHandler.GetSubscriptionEndDate().Date.ToShortDateString();
		case DisplayMode.RemainingRelative:
			return await GetRelativeRemainingSubscriptionTime();
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	private async Task<string> GetTrialStatusTextOrNull()
	{
		if (!SubscriptionHandler.IsTrialSubscription())
		{
			// Trial text needs a Valid state with the trial flag set and a positive remaining
			// trial time; an ended trial falls back to the normal subscription text.
			return null;
		}
		TimeSpan remainingTrialTimeSpan = await SubscriptionHandler.GetRemainingTrialTimeSpan();
		if (remainingTrialTimeSpan.TotalSeconds <= 0.0)
		{
			return null;
		}
		return LocalizationManager.instance.GetLocalizedValue("PREMIUM.TRIAL.STATUS_REMAINING").Replace("%TIME%", EasingUtil.GetRelativeTimeLocalized(remainingTrialTimeSpan, true));
	}

	private async Task<string> GetRelativeRemainingSubscriptionTime()
	{
		// The state is read before awaiting the remaining time, so the branch follows the state at
		// call start.
		SubscriptionState subscriptionState = SubscriptionHandler.SubscriptionState;
		TimeSpan remainingTimeSpan = await SubscriptionHandler.GetRemainingSubscriptionTimeSpan();
		SubscriptionState subscriptionState2 = subscriptionState;
		string result;
		switch (subscriptionState2)
		{
		case SubscriptionState.Valid:
			result = EasingUtil.GetRelativeTimeLocalized(remainingTimeSpan, true) + " " + LocalizationManager.instance.GetLocalizedValue("COMMON.REMAINING");
			break;
		case SubscriptionState.NoSubscription:
			result = LocalizationManager.instance.GetLocalizedValue("COMMON.NOT_FOUND");
			break;
		case SubscriptionState.Expired:
			// For Expired, the span passed here is zero or negative.
			result = LocalizationManager.instance.GetLocalizedValue("COMMON.EXPIRED") + " " + EasingUtil.GetRelativeTimeWithTimeAdverbs(remainingTimeSpan);
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return result;
	}
}
