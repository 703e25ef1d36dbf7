using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is used to store the data of the champion selection item.
/// The champion is assigned in advance when the prefab is instantiated.
/// </summary>
public class ChampionSelectionItem : MonoBehaviour
{
    [SerializeField] Image _championIcon;
    [SerializeField] GameObject _selectedMask;
    [SerializeField] GameObject _notAvailableMask;
    [SerializeField] Image _lockIcon;

    /// <summary>
    /// Fetched in Awake from this object; the premium tooltip is attached to it.
    /// </summary>
    private Button _button;
    private ChampionSO _champion;
    /// <summary>
    /// Once cleared by SetUnavailable, this never turns true again here.
    /// </summary>
    private bool _isAvailable = true;
    public bool IsAvailable => _isAvailable;

    // ===================================================================
    //////////////////////////// UNITY EDITOR ///////////////////////////
    // Saves the reference to the button component.
    // This method is called when this object is loaded into the hierarchy.
    private void Awake()
    {
        _button = gameObject.GetComponent<Button>();
    }
    // ===================================================================

    // Assigns the champion to the character selection item.
    public void SetChampion(ChampionSO newChampion)
    {
        _champion = newChampion;
    }

    // Sets the sprite and details of the selected champion.
    public void SetChampionGraphics(ChampionSO newChampion, Sprite newChampionSprite)
    {
        _champion = newChampion;
        _championIcon.sprite = newChampionSprite;

        // Free champions stay available without a subscription; others are locked and given the
        // premium tooltip.
        if (!SubscriptionHandler.HasValidSubscription() && !_champion.isFree)
        {
            SetChampionStatusUnavailable();
        }
    }

    // Sets champion status as non-available since the player has no subscription.
    private void SetChampionStatusUnavailable()
    {
        SetUnavailable();

        _lockIcon.gameObject.SetActive(true);
        TooltipConfiguration tooltipConfig = new TooltipConfiguration();
        tooltipConfig.horizontalFitMode = ContentSizeFitter.FitMode.PreferredSize;
        // The tooltip gets an empty first text and the premium-state localisation key.
        TooltipFactory.CreateTooltip(_button, tooltipConfig, "", "COMMON.CHAMPION_PREMIUM_STATE");
    }

    // Retrieves the stored champion.
    public ChampionSO GetChampion()
    {
        return _champion;
    }
    //////////////////////////// CHANGE CHAMPION SELECTION ///////////////////////////
    // Sets the current champion as selected.
    public void SetSelected()
    {
        _selectedMask.SetActive(true);
    }

    // Sets the current champion as unselected.
    public void SetUnselected()
    {
        _selectedMask.SetActive(false);
    }

    // Sets the current champion as unavailable.
    public void SetUnavailable()
    {
        _notAvailableMask.SetActive(true);
        _isAvailable = false;
    }

    //////////////////////////// CHAMPIONS IMPROVEMENT DISPLAY ///////////////////////////
    // Instantiates the champion character improvement display.
    public void OnOpenChampionConfiguration()
    {
        // This relies on the opened popup being a ChampionConfigSetter; the "as" cast gives null
        // otherwise, and the next call would throw.
        PopupsManager.instance.OpenPopUp(MainManager.instance.popupsPrefabs[5], null);
        ChampionConfigSetter championsPopupSetter = PopupsManager.instance.currentPopup as ChampionConfigSetter;
        championsPopupSetter.SetChampionToDisplay(_champion);

        //Permite actualizar el campeon seleccionado actualmente
        championsPopupSetter.OnChampionChanged += SetChampion;
    }
}
