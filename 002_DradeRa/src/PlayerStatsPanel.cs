/*
 * Shows the player's name and a carousel of used champions, ordered by their values from highest
 * to lowest. The left and right arrows step through the list and are hidden at its ends, which
 * keeps _championId inside the array bounds.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class PlayerStatsPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _titlePanelTMP;

    [Header("Champions")] 
    [SerializeField] private TextMeshProUGUI _championTMP;
    [SerializeField] private ChampionCameraPortrait _championPortrait;
    [SerializeField] private GameObject _championLeftButton;
    [SerializeField] private GameObject _championRightButton;

    private string[] _championsKeys;
    private int _championId;

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    void Start()
    {
        _titlePanelTMP.text = PlayerDB.userData.username;
        LoadUsedChampions();
    }

    public void OnNextChampion()
    {
        if (!_championLeftButton.activeSelf)
        {
            _championLeftButton.SetActive(true);
        }

        // Take three champions as an example: index 0 shows only the right arrow, index 1 shows
        // both, and reaching index 2 hides the right arrow.
        _championId++;
        if (_championId == _championsKeys.Length - 1)
        {
            _championRightButton.SetActive(false);
        }
        DisplayChampion();
    }
    
    public void OnPrevChampion()
    {
        if (!_championRightButton.activeSelf)
        {
            _championRightButton.SetActive(true);
        }

        _championId--;
        if (_championId == 0)
        {
            _championLeftButton.SetActive(false);
        }
        
        DisplayChampion();
    }

    private void LoadUsedChampions()
    {
        var usedChampions = ChampionManager.GetUsedChampions(); 
        _championsKeys = usedChampions
            .OrderByDescending( x => x.Value )
            .Select( y => y.Key )
            .ToArray();
        var totalChampionsCount = _championsKeys.Length;
        _championLeftButton.SetActive(false);
        // With 0 or 1 champions both arrows stay hidden. With 0 no champion is displayed.
        _championRightButton.SetActive(totalChampionsCount > 1);
        _championId = 0;
        if (totalChampionsCount > 0)
        {
            DisplayChampion();
        }
    }

    private void DisplayChampion()
    {
        // The label comes from the localization key CHAMPION. plus the uppercased champion key;
        // the portrait gets the key unchanged.
        _championTMP.text = LocalizationManager.instance.GetLocalizedValue("CHAMPION." + _championsKeys[_championId].ToUpper());
        _championPortrait.DisplayChampion(_championsKeys[_championId]);
    }
}
