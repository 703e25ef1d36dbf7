/*
 * Shows the lobby subscription notice only when fewer than _minimumDaysToDisplay days remain, and
 * destroys its object otherwise; with no subscription data the remaining time is zero, so the
 * notice shows.
 */
using System;
using UnityEngine;

public class SubscriptionStatusLobbyUI : MonoBehaviour
{
	[SerializeField]
	private int _minimumDaysToDisplay = 15;

	[SerializeField]
	private GameObject _textsParent;

	private async void OnEnable()
	{
		// Hidden until the async check finishes; with the default of 15, 20 days left destroys the
		// object while 3 days shows it.
		_textsParent.SetActive(value: false);
		if ((await SubscriptionHandler.GetRemainingSubscriptionTimeSpan()).TotalDays >= (double)_minimumDaysToDisplay)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			_textsParent.SetActive(value: true);
		}
	}
}
