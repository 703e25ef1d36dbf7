/*
 * Shows a list of champion items that can be narrowed by role and by the start of the localized
 * name, keeps one item selected, and on accept reports that item's champion through
 * OnChampionChanged. SetChampionList clones each champion it is given and spawns one item per
 * clone, wiring each click to selection. Both filters are kept in fields, so a change to either
 * one reapplies both. SetSelectedChampion looks items up among the spawned ones, so it needs
 * SetChampionList to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ChampionSelectionPopUp : PopupParent
{
    public delegate void ChampionChanged(ChampionSO champion);
    public event ChampionChanged OnChampionChanged;


    [Space(10)] public SpriteListSO championSpriteList;

    public GameObject          championItemTemplate;
    public GameObject          championSelectionParent;
    public Toggle[]            roleFilterToggles;
    /// <summary>
    /// Role._MAX stands for no role filter.
    /// </summary>
    private Role               _roleFilter = Role._MAX;
    private string             _nameFilter;
    private ChampionSelectionItem _selectedChampionItem;

    private List<ChampionSO>          _championListClones = new List<ChampionSO>();
    private List<ChampionSelectionItem> _championItemsList  = new List<ChampionSelectionItem>();

    public void SetChampionList(List<ChampionSO> champions, bool disableConfigButton)
    {
        _championListClones.Clear();

        int count = champions.Count;
        for (int i = 0; i < count; i++)
        {
            ChampionSO champClone = champions[i].Clone();
            _championListClones.Add(champClone);
            InstantiateNewChampionItem(champClone, disableConfigButton);
        }
    }

    private void InstantiateNewChampionItem(ChampionSO champion, bool disableConfigButton)
    {
        GameObject obj = Instantiate(championItemTemplate, championSelectionParent.transform);
        ChampionSelectionItem newChampion = obj.GetComponent<ChampionSelectionItem>();

        // The sprite list is indexed by the numeric key that ChampionManager returns for the
        // champion, so the list's order must follow those keys.
        int spriteIndex = (int)ChampionManager.GetChampionKey(champion.keyName);

        newChampion.SetChampionGraphics(champion, championSpriteList.GetSprite(spriteIndex));
        // The lambda captures this item, so each button selects its own entry.
        newChampion.GetComponent<Button>().onClick.AddListener(() => { OnSelectChampion(newChampion); });
        
        _championItemsList.Add(newChampion);
    }

    private void FilterChampions(Role roleFilter, string nameFilter)
    {
        int count = _championItemsList.Count;
        for (int i = 0; i < count; i++)
        {
            ChampionSelectionItem item = _championItemsList[i];
            ChampionSO champObj = item.GetChampion();
            bool active = true;
            // An item stays visible only if it passes both filters. For example, the filter "ar"
            // matches a localized name "Arlo", because both sides are upper-cased and compared as
            // a prefix. An empty or null name filter lets every name through.
            if (roleFilter != Role._MAX && champObj.championLane != roleFilter)
            {
                active = false;
            }
            if (!string.IsNullOrEmpty(nameFilter) && !LocalizationManager.instance.GetLocalizedValue("CHAMPION."+champObj.keyName.ToUpper()).ToUpper().StartsWith(nameFilter.ToUpper()))
            {
                active = false;
            }
            item.gameObject.SetActive(active);
        }
    }

    private ChampionSelectionItem GetChampionItem(ChampionSO champion)
    {
        ChampionSelectionItem championItem = null;

        for (int i = 0; i < _championItemsList.Count; i++)
        {
            // Items are matched by keyName rather than by reference, so a champion object from
            // outside this popup still finds its item. The first match wins, and a miss is logged
            // and returns null.
            if (_championItemsList[i].GetChampion().keyName == champion.keyName)
            {
                championItem = _championItemsList[i];
                break;
            }
        }

        if (championItem == null)
        {
            Debug.LogError(">>> Couldnt find Champion Item " + champion.keyName);
        }

        return championItem;
    }

    public void SelectChampion(ChampionSelectionItem championSelectionItem)
    {
        if (_selectedChampionItem != null)
        {
            _selectedChampionItem.SetUnselected();
        }

        _selectedChampionItem = championSelectionItem;
        _selectedChampionItem.SetSelected();
    }

    public void SetSelectedChampion(ChampionSO champion)
    {
        if (champion == null)
        {
            // A null champion falls back to the first clone, which needs at least one champion to
            // have been set.
            champion = _championListClones[0];
        }

        ChampionSelectionItem championItem = GetChampionItem(champion);
        championItem.SetChampion(champion);

        SelectChampion(championItem);
    }

    private void OnSelectChampion(ChampionSelectionItem championSelectionItem)
    {
        SelectChampion(championSelectionItem);
    }

    public void OnRoleFilterToggle()
    {
        _roleFilter = Role._MAX;

        for (int i = 0; i < roleFilterToggles.Length; i++)
        {
            // Toggle index i is read as a Role, so the toggles must be ordered like Role. The
            // first toggle that is on wins; if none is on, _MAX remains and every role is shown.
            if (roleFilterToggles[i].isOn)
            {
                _roleFilter = (Role)i;
                break;
            }
        }

        Debug.Log(">Filtering role: " + _roleFilter);
        FilterChampions(_roleFilter, _nameFilter);
    }

    public void OnSearchInputChanged(string input)
    {
        _nameFilter = input;
        FilterChampions(_roleFilter, _nameFilter);
    }

    public void OnAccept()
    {
        OnChampionChanged?.Invoke(_selectedChampionItem.GetChampion());
        PopupsManager.instance.Close();
    }
}
