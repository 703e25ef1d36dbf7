/*
 * A training card view that forwards its button presses to an ITrainingCard and can switch into a
 * locked, premium look. Awake wires the card button to start the task, and SetLocked swaps that
 * listener for the subscription handler before applying the premium colour, hiding premium content
 * and showing block content. Banners are bound to sources in the prefab: EvaluateBanners sets each
 * one from TrainingStatus for a training key, while SetBannerActive toggles them by source
 * directly. SetTrainingCard must be called before any button fires, since each forwarding handler
 * calls through _trainingCard.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseCard : MonoBehaviour
{
    ////COMPONENTS
    #region REFERENCES
    [Header("Components")]
    public TMP_Text trainingText;
    public TMP_Text trainingLevelText;
    public Image image;
    public Image trainingBorderImage;
    public Image trainingFadeImage;
    public GameObject champSelectButton;
    public Image champSelectIcon;
    public ChampionIconsListSO championSpriteList;
    #endregion

    #region SERIALIZABLE
    [SerializeField] GameObject 		_lockedParent;
    [SerializeField] List<GameObject>	_premiumContent;
    [SerializeField] List<GameObject>	_blockContent;
    [SerializeField] GameObject 		_settingsButton;
    [SerializeField] Button 			_cardButton;
    /// <summary>
    /// Each binding pairs a banner object with a source; several bindings can share a source, and
    /// both banner methods act on all of them together.
    /// </summary>
    [SerializeField] List<BannerBinding> _banners;
    #endregion

    ////VARIABLES
    #region PRIVATES
    ITrainingCard _trainingCard;
    #endregion
    #region PUBLICS
    public void SetTrainingCard(ITrainingCard trainingCard)
    {
        _trainingCard = trainingCard;
    }
    #endregion

    #region UNITY CALL
    void Awake()
    {
        // The card button starts the task until SetLocked removes this listener.
        _cardButton.onClick.AddListener(OnStartTaskButton);
    }
    #endregion


    #region PUBLIC METHODS

    public void HideSettings()
    {
        // The settings button is optional in the prefab, so it is checked before hiding.
        if (_settingsButton)
        {
            _settingsButton.SetActive(false);
        }
    }

    // Toggles a banner source by hand (manual sources, and tests).
    public void SetBannerActive(BannerSource source, bool active)
    {
        foreach (var binding in _banners)
        {
            if (binding.source == source && binding.banner != null)
            {
                binding.banner.SetActive(active);
            }
        }
    }

    // Activa cada banner del prefab que su fuente indique para el training.
    public void EvaluateBanners(TrainingKey key)
    {
        foreach (var binding in _banners)
        {
            if (binding.banner == null) continue;
            // Entries with no banner object are skipped; every other banner is set outright, so
            // Custom banners are turned off here and any SetBannerActive call has to come after
            // this one to stick.
            binding.banner.SetActive(IsSourceActive(binding.source, key));
        }
    }

    // Each state reads its own TrainingStatus so banners and rules never disagree.
    bool IsSourceActive(BannerSource source, TrainingKey key)
    {
        switch (source)
        {
            case BannerSource.Beta: return TrainingStatus.IsTrainingBeta(key);
            case BannerSource.New: return TrainingStatus.IsTrainingNew(key);
            case BannerSource.Featured: return TrainingStatus.IsTrainingFeatured(key);
            case BannerSource.Free: return TrainingStatus.IsTrainingFree(key);
            default: return false; // Custom lo activa SetBannerActive.
        }
    }

    public void SetLocked()
    {
        // Removing the start listener first means a locked card's click no longer starts the task.
        _cardButton.onClick.RemoveListener(OnStartTaskButton);
        _cardButton.onClick.AddListener(OnBuySubscriptionButton);
        SetLockedVisual();
    }
    /// <summary>
    /// Only changes the look; button listeners are left as they are.
    /// </summary>
    public void SetLockedVisual()
    {
        SetColor(ColorPalette.GetColor(ColorPaletteSO.ColorCode.Premium));
        BlockPremiumContent();
        EnableBlockContent();
    }
    void EnableBlockContent()
    {
        foreach (var go in _blockContent)
        {
            go.SetActive(true);
        }
    }
    public void BlockPremiumContent()
    {
        foreach (var go in _premiumContent)
        {
            go.SetActive(false);
        }
    }
    public void SetColor(Color color)
    {
        trainingBorderImage.color = color;
        // The fade image's new colour comes from FromRGB applied to its current colour and the
        // given one.
        trainingFadeImage.color = trainingFadeImage.color.FromRGB(color);
    }

    //button calls
    public void OnStartTaskButton()
    {
        // The four forwarding handlers do not check _trainingCard, so SetTrainingCard has to run
        // first.
        _trainingCard.OnStartTaskButton();
    }
    public void OnInfoButton()
    {
        _trainingCard.OnInfoButton();
    }
    public void OnSettingsButton()
    {
        _trainingCard.OnSettingsButton();
    }
    public void OnChampionSelectionButton()
    {
        _trainingCard.OnChampionSelectionButton();
    }
    public void OnBuySubscriptionButton()
    {
    }
    #endregion

}
