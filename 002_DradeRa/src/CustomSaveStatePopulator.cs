using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instantiates one <see cref="CustomSaveStateListItem"/> per saved state (for the current user)
/// and forwards each row's Play button to <see cref="OnSaveStatePlay"/>.
/// Assign a prefab that has a <see cref="CustomSaveStateListItem"/> on its root.
/// </summary>
public class CustomSaveStatePopulator : MonoBehaviour
{
    [SerializeField] private CustomSaveStateListItem _itemPrefab;
    [SerializeField] private Transform _container;
    [Tooltip("Persistent object in the content (e.g. the New Save button) kept below all save items. Not destroyed on Clear.")]
    [SerializeField] private Transform _footer;

    public event Action<CustomSaveState> OnSaveStatePlay;
    public event Action<CustomSaveState> OnSaveStateSettings;
    public event Action<CustomSaveState> OnSaveStateDelete;

    private readonly List<CustomSaveStateListItem> _items = new List<CustomSaveStateListItem>();
    private int _populateVersion;

    /// <summary>Fetches the current user's states and rebuilds the list.</summary>
    public async void Populate(string trainingKey)
    {
        // Each call takes a new version; a fetch that ends after a later call has started is
        // dropped, so only the latest result set is added.
        int version = ++_populateVersion;
        Clear();
        if (!HasBindings()) return;

        List<CustomSaveState> states = await CustomDB.GetSaveStates(trainingKey);
        if (version != _populateVersion) return;
        foreach (CustomSaveState state in states)
            AddItem(state, community: false);

        // The footer, for example the new save button, is only shown and moved below the rows for
        // the player's own saves.
        FooterVisibility(true);
        KeepFooterLast();
    }

    /// <summary>
    /// Fetches the community feed for the given training key and rebuilds the list as read-only rows: play button
    /// plus the author's name. Each row's Play is forwarded like a normal one.
    /// </summary>
    public async void PopulateCommunity(string trainingKey)
    {
        int version = ++_populateVersion;
        Clear();
        if (!HasBindings()) return;

        List<CustomSaveState> states = await CustomDB.GetCommunity(trainingKey);
        if (version != _populateVersion) return;
        foreach (CustomSaveState state in states)
            AddItem(state, community: true);

        // Community lists hide the footer so no new save can be made from them.
        FooterVisibility(false);
    }

    bool HasBindings()
    {
        if (_itemPrefab != null && _container != null) return true;
        Debug.LogWarning(">>>CustomSaveStatePopulator: itemPrefab or container not assigned.");
        return false;
    }

    private void AddItem(CustomSaveState state, bool community)
    {
        // Community rows get only Play plus the author name; own rows also get settings and
        // delete.
        CustomSaveStateListItem item = Instantiate(_itemPrefab, _container);
        if(community)
            item.Initialize(state, OnItemPlay, onSettings: null, onDelete: null, author: state.authorName);
        else
            item.Initialize(state, OnItemPlay, OnItemSettings, OnItemDelete);
        _items.Add(item);
    }

    void KeepFooterLast()
    {
        if (_footer != null)
            _footer.SetAsLastSibling();
    }

    void FooterVisibility(bool visible = false)
    {
        if (_footer == null) return;
        _footer.gameObject.SetActive(visible);
    }

    void OnItemPlay(CustomSaveStateListItem item) => OnSaveStatePlay?.Invoke(item.State);
    void OnItemSettings(CustomSaveStateListItem item) => OnSaveStateSettings?.Invoke(item.State);
    void OnItemDelete(CustomSaveStateListItem item) => OnSaveStateDelete?.Invoke(item.State);

    /// <summary>Destroys the current item rows, leaving the component ready to <see cref="Populate"/> again.</summary>
    public void Clear()
    {
        // Rows already destroyed elsewhere compare equal to null in Unity and are skipped; the
        // footer is not in this list, so it survives.
        foreach (CustomSaveStateListItem item in _items)
            if (item != null) Destroy(item.gameObject);
        _items.Clear();
    }
}
