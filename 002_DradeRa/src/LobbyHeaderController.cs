/*
 * Lobby header navigation: public methods hand body switches to MainManager, open the profile or
 * refer-a-friend popup, or open external pages. A row of toggles mirrors the selected body. Start
 * sets them from MainManager.selectedBody, and the OnLoadNewBody event updates them while the
 * object is enabled, always via SetIsOnSilent. Awake hides every configured videoguide object.
 */
using UnityEngine;

public class LobbyHeaderController : MonoBehaviour
{
	[SerializeField] private GameObject[] _videoguideObjectsToDisable = null;
	public MenuItemToggle[] bodyToggles = null;

    private void Awake()
    {
		CheckVideoguidesButtonActive();
    }

	private void Start()
	{
		for (int i = 0; i < bodyToggles.Length; i++)
		{
			if (bodyToggles[i] != null)
			{
				// Toggle order must match the Bodies enum values: the toggle at index i is on only
				// when i equals the body's integer value, and null slots are skipped.
				bool isSelected = i == (int)MainManager.selectedBody;
				bodyToggles[i].SetIsOnSilent(isSelected);
			}
		}
	}

	private void OnEnable()
    {
        // MainManager.instance may not exist yet when this enables; the subscription is then
        // skipped, and OnDisable checks the same way before unsubscribing.
        if (MainManager.instance != null)
        {
            MainManager.instance.OnLoadNewBody += OnBodyLoaded;
        }
    }

    private void OnDisable()
    {

        if (MainManager.instance != null)
        {
            MainManager.instance.OnLoadNewBody -= OnBodyLoaded;
        }
    }

    private void OnBodyLoaded(MainManager.Bodies body)
    {
        for (int i = 0; i < bodyToggles.Length; i++)
        {
			if (bodyToggles[i] != null)
			{
                bool isSelected = i == (int)body;
                bodyToggles[i].SetIsOnSilent(isSelected);
            }
        }
    }

	private void CheckVideoguidesButtonActive()
	{
		// Every listed object is deactivated; no setting is read before doing so.
		foreach (var go in _videoguideObjectsToDisable)
		{
			go.SetActive(false);
		}
	}

	public void OpenHomeBody()
    {
        MainManager.instance.LoadBody(MainManager.Bodies.Main);
    }
    public void OpenTrainingBody()
    {
        MainManager.instance.LoadBody(MainManager.Bodies.Training);
    }
    public void OpenTestsBody()
    {
        MainManager.instance.LoadBody(MainManager.Bodies.Test);
    }
    public void OpenCoachingBody()
    {
        MainManager.instance.LoadBody(MainManager.Bodies.Coaching);
    }
    public void OpenStatisticsBody()
    {
        MainManager.instance.LoadBody(MainManager.Bodies.Statistics);
    }
    public void OpenVideoguidesBody()
    {
        MainManager.instance.LoadBody(MainManager.Bodies.Videoguides);
    }

    public void OpenProfilePopUp()
    {
        MainManager.instance.OpenProfilePopUp();
    }

	public void OpenMonthlyCompetition()
	{
        Application.OpenURL(SoftwareURLs.GetMonthlyCompetitionsURL());
	}

	public void OpenProjectAllIn()
	{
        Application.OpenURL(SoftwareURLs.GetProjectAllInURL());
	}

	public void OpenReferAFriendPopUp()
	{
        PopupsManager.instance.OpenPopUp(PopUpsListSO.PopUpType.ReferAFriend, null);
	}
}
