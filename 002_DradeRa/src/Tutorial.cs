/*
 * Asset describing one screen tutorial as an ordered series of popups. StartTutorial moves to the
 * first screen, and each later screen follows either a click, reported by TutorialManager through
 * OnClick, or the closing of the previous popup. After the last screen, EndTutorial closes the
 * popup and reports back to TutorialManager, which records completion.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Tutorial", menuName = "ScriptableObjects/Tutorials/Tutorial")]
public class Tutorial : ScriptableObject
{
    /// <summary>
    /// The screen index starts at -1 so that the first NextScreen lands on index 0.
    /// </summary>
    private int _currentScreen = -1;

    public TutorialType type;
    public Vector2 iconPosition;
    public GameObject popupPrefab;
    public TutorialInfo[] screens;
    
    private PopupParent currentTutorialPopup;

    public bool InProgress { get; private set; }
    public bool FirstTimeDone { get; private set; }
    
    /// <summary>
    /// The completion flag is read from TutorialManager's static state array, indexed by this
    /// tutorial's type.
    /// </summary>
    void OnEnable()
    {
        FirstTimeDone = TutorialManager.screenTutorialsState[(int) type];
        InProgress = false;
    }
    
    public void StartTutorial()
    {
        AnalyticsUg.TutorialStart(type.ToString());
        InProgress = true;
        NextScreen();
    }

    /// <summary>
    /// Advances only on screens marked skipsOnClick; other screens wait for their popup to close.
    /// </summary>
    public void OnClick()
    {
        if(screens[_currentScreen].skipsOnClick) 
            NextScreen();
    }

    /// <summary>
    /// Clears the completion flag both here and in the shared state array, so the tutorial can
    /// trigger again.
    /// </summary>
    public void Reset()
    {
        InProgress = false;
        FirstTimeDone = false;
        TutorialManager.screenTutorialsState[(int) type] = false;
    }

    /// <summary>
    /// Sets _currentScreen back to -1 so a later StartTutorial starts from the first screen.
    /// </summary>
    void EndTutorial()
    {
        AnalyticsUg.TutorialComplete(type.ToString());
        InProgress = false;
        _currentScreen = -1;
        FirstTimeDone = true;
        PopupsManager.instance.Close();
        
        TutorialManager.EndTutorial(this);
    }
    
    /// <summary>
    /// With two screens, the calls go to index 0, then 1, then 2. Index 2 is not below Length, so
    /// the tutorial ends.
    /// </summary>
    void NextScreen()
    {
        _currentScreen++;
        if (_currentScreen < screens.Length) 
        {
            AnalyticsUg.TutorialStep(type.ToString(), _currentScreen);
            
            // Closes the previous screen's popup if it is still showing before opening the next
            // one.
            if (currentTutorialPopup != null && currentTutorialPopup.isActiveAndEnabled)
            {
                PopupsManager.instance.Close();
            }
            
            var tutorialInfo = screens[_currentScreen];

            var textKey = tutorialInfo.headerKey;
            var trainingGroupKey = tutorialInfo.bodyKey;

            // For subscribers, each subscriber key replaces its default key only when it is
            // non-empty.
            if (SubscriptionHandler.HasValidSubscription())
            {
                if (!string.IsNullOrEmpty(tutorialInfo.bodyKeyForSubscribers))
                {
                    trainingGroupKey = tutorialInfo.bodyKeyForSubscribers;
                }
                
                if (!string.IsNullOrEmpty(tutorialInfo.headerKeyForSubscribers))
                {
                    textKey = tutorialInfo.headerKeyForSubscribers; 
                }
            }

            // A per-screen prefab takes the place of the default Tutorial popup type; both paths
            // use the same priority.
            if (tutorialInfo.popUpPrefab)
            {
                currentTutorialPopup = PopupsManager.instance.OpenPopUp(
                    tutorialInfo.popUpPrefab, 
                    new PopUpContentData(trainingGroupKey, textKey), 
                    new PopUpPriority { Priority = 750 }
                );
            }
            else
            {
                currentTutorialPopup = PopupsManager.instance.OpenPopUp(
                    PopUpsListSO.PopUpType.Tutorial, 
                    new PopUpContentData(trainingGroupKey, textKey), 
                    new PopUpPriority { Priority = 750 }
                );
            }

            // On screens that do not advance on click, closing the popup calls NextScreen.
            if(!tutorialInfo.skipsOnClick)
                currentTutorialPopup.OnClosedPopUpEvent += NextScreen;
        }
        else
        {
            EndTutorial();
        }
    }

    public PopupParent GetCurrentTutorialPopup()
    {
        return currentTutorialPopup;
    }

}
