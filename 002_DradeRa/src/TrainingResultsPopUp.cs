/*
 * Results pop-up that turns off background-click closing while enabled and turns it back on when
 * disabled. It also picks the champion splash art by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingResultsPopUp : PopupParent
{
    [SerializeField] private Image     championSplashArt;
    public Text  seriesTitle;
    public Text  buttonText;

    [Header("Only reference")]
    public SpriteListSO championSplashArtsList;

    public TrainingResultsDisplayer trainingResultsDisplayer;

    void OnEnable()
    {
        PopupsManager.instance.SetClickingBackgroundClosesPopUp(false);
    }

    void OnDisable()
    {
        PopupsManager.instance.SetClickingBackgroundClosesPopUp(true);
    }

    public void SetChampionBackground( string championName)
    {
        // The champion key's integer value is used directly as the sprite list index.
        int index = (int)ChampionManager.GetChampionKey(championName);
        championSplashArt.sprite = championSplashArtsList.GetSprite(index);
    }
}
