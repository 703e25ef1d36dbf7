/*
 * Holds the player's favourite training keys. It loads them from the player database when the
 * object wakes and saves them when it is disabled, but only if something changed. Each add or
 * remove that changes the list raises OnFavouritesChanged and asks the card factory to reorder. A
 * duplicate add or the removal of a missing key does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FavouritesHandler : MonoBehaviour
{
    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<TrainingKey> Favourites => _favourites;
    public event Action OnFavouritesChanged;

    List<TrainingKey> _favourites = new();
    List<TrainingKey> _cloudFavourites;
    [SerializeField] private TrainingCardFactory _cardsFactory;
    
    private bool _hasChanged;
    
    private async void Awake()
    {
        if (_cardsFactory == null)
        {
            _cardsFactory = FindObjectOfType<TrainingCardFactory>();
        }
        
        List<TrainingKey> keys = await PlayerDB.LoadFavouriteTrainings();
        if (keys != null)
        {
            // Keys added while the load was pending are merged in: each local key that was not
            // loaded is appended, so the loaded keys come first.
            if (_hasChanged)
            {
                foreach (TrainingKey local in _favourites)
                {
                    if (!keys.Contains(local))
                    {
                        keys.Add(local);
                    }
                }
            }
            _favourites = keys;
        }

        // Raised even when the load returns null, so listeners refresh against the local list.
        OnFavouritesChanged?.Invoke();
        _cardsFactory?.RefreshPriorities();
    }

    public void AddFavourite(TrainingKey key)
    {
        if (_favourites == null)
        {
            _favourites = new List<TrainingKey>();
        }

        if (!_favourites.Contains(key))
        {
            _favourites.Add(key);
            _hasChanged = true;
            OnFavouritesChanged?.Invoke();
            _cardsFactory?.RefreshPriorities();
        }
    }

    public void RemoveFavourite(TrainingKey key)
    {
        if (_favourites != null && _favourites.Contains(key))
        {
            _favourites.Remove(key);
            _hasChanged = true;
            OnFavouritesChanged?.Invoke();
            _cardsFactory?.RefreshPriorities();
        }
    }
    
    void OnDisable()
    {
        if (_hasChanged)
        {
            UploadChanges();
            _hasChanged = false;
        }
    }
    
    private async void UploadChanges()
    {
        await PlayerDB.SaveFavouriteTrainings(_favourites);
    }
}
