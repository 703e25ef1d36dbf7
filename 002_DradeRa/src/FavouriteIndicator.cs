/*
 * Shows a favourite icon on the enclosing training card, and its button removes that card's
 * training from the favourites. The handler and the card are looked up once in Awake. While
 * enabled, the indicator redraws whenever the favourites change, and a selected card always hides
 * the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class FavouriteIndicator : MonoBehaviour
{
    [SerializeField] GameObject _icon;
    [SerializeField] Button _button;

    FavouritesHandler _favouritesHandler;
    TrainingCard _card;
    bool _isSelected;

    void Awake()
    {
        _favouritesHandler = FindObjectOfType<FavouritesHandler>();
        _card = transform.GetComponentInParent<TrainingCard>();
        if (_button != null)
        {
            _button.onClick.AddListener(OnClickRemoveFromFavourite);
        }
    }

    void OnEnable()
    {
        if (_favouritesHandler != null)
        {
            _favouritesHandler.OnFavouritesChanged += Refresh;
        }

        Refresh();
    }

    void OnDisable()
    {
        if (_favouritesHandler != null)
        {
            _favouritesHandler.OnFavouritesChanged -= Refresh;
        }
    }

    public void SetSelected(bool isSelected)
    {
        _isSelected = isSelected;
        Refresh();
    }

    void OnClickRemoveFromFavourite()
    {
        if (_favouritesHandler == null || _card == null)
        {
            return;
        }

        _favouritesHandler.RemoveFavourite(_card.training);
    }

    /// <summary>
    /// The icon shows only when the card is not selected and its training is in the handler's
    /// current list; with no handler it stays hidden.
    /// </summary>
    void Refresh()
    {
        if (_icon == null || _card == null)
        {
            return;
        }

        if (_isSelected)
        {
            _icon.SetActive(false);
            return;
        }

        bool isFavourite = _favouritesHandler != null && _favouritesHandler.Favourites != null &&
                           _favouritesHandler.Favourites.Contains(_card.training);

        _icon.SetActive(isFavourite);
    }
}
