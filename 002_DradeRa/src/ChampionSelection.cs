/*
 * Builds and runs the champion picker for a training. InitializeChampionList clears the old items,
 * orders all playable champions, clones each one and creates a clickable item under the available
 * or the unavailable parent, depending on whether the champion is in the given list. A click must
 * pass OnSelectChampion's checks before SelectChampionItem moves the highlight and raises
 * OnChampionChanged with the item's champion. SetSelectedChampionByChampionSO selects by keyName
 * from outside and needs InitializeChampionList to have run first, so that the items and clones
 * exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChampionSelection : MonoBehaviour
{
    [SerializeField]
    private ChampionIconsListSO _championSpriteList;

    [SerializeField]
    private GameObject _championItemTemplate;
    
    [SerializeField]
    private RectTransform _contentRect;

    [SerializeField]
    private Transform _availableChampionLayoutParent;

    [SerializeField]
    private Transform _unavailableChampionLayoutParent;
    
    [SerializeField]
    private GameObject _unavailableTitle;
    
    /// <summary>
    /// Clones of every playable champion in display order; index 0 is the fallback when null is
    /// passed to SetSelectedChampionByChampionSO.
    /// </summary>
    private readonly List<ChampionSO> _championListClones = new List<ChampionSO>();
    /// <summary>
    /// Every created item in creation order; unavailable champions are missing from it when there
    /// is no unavailable parent.
    /// </summary>
    private readonly List<ChampionSelectionItem> _championItemsList = new List<ChampionSelectionItem>();

    private ChampionSelectionItem _selectedChampionItem;
    /// <summary>
    /// Set on each initialization; a click on a non-free champion is refused unless this is true.
    /// </summary>
    private bool _subscriptionStateIsValid;

    public event Delegates.VoidTDelegate<ChampionSO> OnChampionChanged;

    /// <summary>
    /// championList holds the champions usable in this training. Items are created for all playable
    /// champions, and only those whose keyName appears in championList are marked available.
    /// </summary>
    public void InitializeChampionList(List<ChampionSO> championList, bool subsciptionIsValid)
    {
        // Started first, but the rebuild runs 0.1 s later, after this call has created the new
        // items.
        StartCoroutine(RebuildLayouts());

        _subscriptionStateIsValid = subsciptionIsValid;
        
        Reset();
        
        foreach (var availableChamp in championList)
        {
            Debug.Log($">>>Champion Selection: Available champs: {availableChamp.keyName}");
        }

        // Get all the playable champions.
        var championsList = ChampionManager.GetPlayableChampions();

        // Separate free champions from premium champions
        List<ChampionSO> freeChampions = new List<ChampionSO>();
        List<ChampionSO> premiumChampions = new List<ChampionSO>();

        foreach (var champ in championsList)
        {
            // Without a valid subscription, free champions go first; with one, every champion
            // lands in the second list and ChampionManager's order is kept. Example: with no
            // subscription and champions [P1, F1, P2], where only F1 is free, the order becomes
            // [F1, P1, P2].
            if (champ.isFree && !_subscriptionStateIsValid)
            {
                // Free champion but user doesn't have premium subscription
                freeChampions.Add(champ);
            }
            else
            {
                // Premium champion or user has premium subscription
                premiumChampions.Add(champ);
            }
        }

        var sortedList = freeChampions.Concat(premiumChampions).ToList();

        // Then separate by availability
        foreach (var champ in sortedList) 
        {
            // Clone each champ and store the clone in a local list.
            var cloneChamp = champ.Clone();
            _championListClones.Add(cloneChamp);

            // Availability is matched on keyName because the clone is a new object, not one of the
            // entries in championList.
            InstantiateNewChampionItem(cloneChamp, championList.Exists(x => x.keyName == champ.keyName));
        }

        // Hides the unavailable title when both lists have the same count, which is taken to mean
        // every playable champion is available.
        if (championsList.Count == championList.Count)
        {
            _unavailableTitle.SetActive(false);
        }
    }

    /// <summary>
    /// Waits 0.1 s, then forces the content's layout to rebuild so it reflects the newly created
    /// items.
    /// </summary>
    IEnumerator RebuildLayouts()
    {
        yield return new WaitForSeconds(0.1f);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRect);
    }

    private void InstantiateNewChampionItem(ChampionSO champion, bool available)
    {
        ChampionSelectionItem newChampion;
        
        if (!available)
        {
            // With no unavailable parent, unavailable champions get no item at all, so
            // GetChampionItem cannot find them.
            if (_unavailableChampionLayoutParent == null) return;
            
            newChampion = Instantiate(_championItemTemplate, _unavailableChampionLayoutParent).GetComponent<ChampionSelectionItem>();
            newChampion.SetUnavailable();
        }
        else
        {
            newChampion = Instantiate(_championItemTemplate, _availableChampionLayoutParent).GetComponent<ChampionSelectionItem>();
        }
        
        // The sprite list is looked up by the string form of the champion's key from
        // ChampionManager.
        var key = ChampionManager.GetChampionKey(champion.keyName);
        newChampion.SetChampionGraphics(champion, _championSpriteList.GetSprite(key.ToString()));
        // The closure captures this item and the champion's free flag, and OnSelectChampion
        // decides on each click whether to accept it.
        newChampion.GetComponent<Button>().onClick.AddListener(() => { OnSelectChampion(newChampion, champion.isFree); });

        _championItemsList.Add(newChampion);
        
        Debug.Log($">>>Instantiating champion Item: {champion.keyName}. Available: {available}");
    }

    /// <summary>
    /// Unselects the previous item if there is one, selects the new item and raises
    /// OnChampionChanged with its champion.
    /// </summary>
    private void SelectChampionItem(ChampionSelectionItem championSelectionItem)
    {
        if (_selectedChampionItem != null)
        {
            _selectedChampionItem.SetUnselected();
        }

        _selectedChampionItem = championSelectionItem;
        _selectedChampionItem.SetSelected();
        
        Debug.Log($"ChampionSelection: Selected Champion -> {_selectedChampionItem.GetChampion().keyName}");

        OnChampionChanged?.Invoke(_selectedChampionItem.GetChampion());
    }

    private void FilterChampions(Role roleFilter, string nameFilter)
    {
        for (int i = 0; i < _championItemsList.Count; i++)
        {
            var championSelectionItem = _championItemsList[i];
            ChampionSO champion = championSelectionItem.GetChampion();
            bool activeByRole = true;
            bool activeByName = true;
            
            // Role._MAX stands for no role filter.
            if (roleFilter != Role._MAX && champion.championLane != roleFilter)
            {
                activeByRole = false;
            }

            // Case-insensitive prefix match on the localized name found under "CHAMPION." plus the
            // upper-cased keyName; for example, filter "br" keeps a champion localized as
            // "Bramble".
            if (!string.IsNullOrEmpty(nameFilter) && !LocalizationManager.instance.GetLocalizedValue("CHAMPION." + champion.keyName.ToUpper()).ToUpper().StartsWith(nameFilter.ToUpper()))
            {
                activeByName = false;
            }
            
            championSelectionItem.gameObject.SetActive(activeByRole && activeByName);
        }
    }

    /// <summary>
    /// Returns the first item whose champion has the same keyName; otherwise it logs an error and
    /// returns null.
    /// </summary>
    private ChampionSelectionItem GetChampionItem(ChampionSO champion)
    {
        ChampionSelectionItem result = null;
        for (int i = 0; i < _championItemsList.Count; i++)
        {
            if (_championItemsList[i].GetChampion().keyName == champion.keyName)
            {
                result = _championItemsList[i];
                break;
            }
        }

        if (result == null)
        {
            Debug.LogError($">>> Couldnt find Champion Item {champion.keyName}");
        }

        return result;
    }

    public void SetSelectedChampionByChampionSO(ChampionSO champion)
    {
        // Null falls back to the first clone, which is the first champion in display order.
        if(champion == null)
        {
            champion = _championListClones[0];
        }

        ChampionSelectionItem championSelectionItem = GetChampionItem(champion);
        championSelectionItem.SetChampion(champion);
        SelectChampionItem(championSelectionItem);
    }

    /// <summary>
    /// Clears both lists and destroys every item under the parents. Unity's Destroy takes effect at
    /// the end of the frame, so the old items still exist while new ones are created in the same
    /// call.
    /// </summary>
    private void Reset()
    {
        _selectedChampionItem  = null;
        _championListClones.Clear();
        _championItemsList.Clear();

        foreach (Transform item in _availableChampionLayoutParent)
        {
            Destroy(item.gameObject);
        }
        
        if (_unavailableChampionLayoutParent == null) return;
        
        foreach (Transform item in _unavailableChampionLayoutParent)
        {
            Destroy(item.gameObject);
        }
    }

    private void SpawnErrorMessage()
    {
        Debug.LogError(">>>This champion is not available for this training.");
    }

    private void OnSelectChampion(ChampionSelectionItem championSelectionItem, bool freeState)
    {
        // A click is accepted only for an available item whose champion is free, or when the
        // subscription is valid; otherwise an error is logged.
        if (championSelectionItem.IsAvailable && (_subscriptionStateIsValid | freeState))
        {
            SelectChampionItem(championSelectionItem);
            return;
        }

        SpawnErrorMessage();
    }
}
