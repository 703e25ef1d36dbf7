/*
 * Edits one champion's stats through five sliders inside a popup. SetChampionToDisplay stores the
 * champion, shows or hides the ranged-only slider rows, copies its stats into the sliders, shows
 * its portrait and raises OnChampionChanged. After that, each slider handler writes its new value
 * straight back into that same ChampionSO object. Range and projectile speed are converted through
 * EasingUtil in both directions, so the sliders show one scale while the object keeps the other.
 * OnDisable raises OnChampionChanged again, so listeners get the edited champion when the popup
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChampionConfigSetter : PopupParent
{
    [Header("Champion Information")]
    public Slider sliderDamage;

    public Slider sliderProjectileSpeed;
    public Slider sliderAttackSpeed;
    public Slider sliderAttackRange;
    public Slider sliderHealth;

    [Space(10)]
    public ChampionCameraPortrait championPortrait;

    // canvasSlider params
    private const int HEALTH_MIN          = 460;
    private const int HEALTH_MAX          = 723;
    private const int DAMAGE_MIN          = 43;
    private const int DAMAGE_MAX          = 73;
    private const int ATTACK_RANGE_MIN    = 400;
    private const int ATTACK_RANGE_MAX    = 900;
    private const int PROJECTILE_SPEED_MIN= 1000;
    private const int PROJECTILE_SPEED_MAX= 3000;
    private const float ATTACK_SPEED_MIN  = 0.50f;
    private const float ATTACK_SPEED_MAX  = 2.00f;

    /// <summary>
    /// The champion being edited; the slider handlers change this object in place and do nothing
    /// while it is null.
    /// </summary>
    private ChampionSO _currentChampionSO;

    /// <summary>
    /// Bounds are reapplied every time the object is enabled.
    /// </summary>
    private void OnEnable()
    {
        sliderHealth.minValue = HEALTH_MIN;
        sliderHealth.maxValue = HEALTH_MAX;
        
        sliderDamage.minValue = DAMAGE_MIN;
        sliderDamage.maxValue = DAMAGE_MAX;

        sliderAttackRange.minValue = ATTACK_RANGE_MIN;
        sliderAttackRange.maxValue = ATTACK_RANGE_MAX;

        sliderProjectileSpeed.minValue = PROJECTILE_SPEED_MIN;
        sliderProjectileSpeed.maxValue = PROJECTILE_SPEED_MAX;

        sliderAttackSpeed.minValue = ATTACK_SPEED_MIN;
        sliderAttackSpeed.maxValue = ATTACK_SPEED_MAX;
    }

    private void OnDisable()
    {
        // Raises the change event once more on close, so listeners receive the champion with
        // whatever the sliders changed.
        OnChampionChanged?.Invoke(_currentChampionSO);
    }

    public event ChampionChanged OnChampionChanged;
    public delegate void ChampionChanged(ChampionSO champion);
    
    private void RangedFeaturesActive(bool active)
    {
        sliderAttackRange.transform.parent.gameObject.SetActive(active);
        sliderProjectileSpeed.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Assigning a slider's value raises its onValueChanged when the value differs, so any handler
    /// bound to that slider runs during this copy.
    /// </summary>
    private void UpdateScreenStats(ChampionSO newChampion)
    {
        sliderDamage.value         = newChampion.attackDamage;
        // EasingUtil converts the stored value to the slider's scale here, and the matching
        // handler converts it back.
        sliderProjectileSpeed.value= EasingUtil.EspaceUniToLol(newChampion.projectileSpeed);
        
        sliderAttackRange.value    = EasingUtil.EspaceUniToLol(newChampion.attackRange);
        
        sliderAttackSpeed.value    = newChampion.attackSpeed;
        sliderHealth.value         = newChampion.health;
    }
    
    public void SetChampionToDisplay(ChampionSO champion)
    {
        // Keeps the reference, not a copy, so later slider edits change the object the caller
        // passed in.
        _currentChampionSO = champion;
        
        RangedFeaturesActive(!champion.isMelee);
        UpdateScreenStats(_currentChampionSO);
        SetChampionAvatar(_currentChampionSO.keyName);
        
        OnChampionChanged?.Invoke(_currentChampionSO);
    }

    private void SetChampionAvatar(string championKeyName)
    {
        championPortrait.DisplayChampion(championKeyName);
    }

    public void OnSliderHealthChanged(float newValue)
    {
        if (_currentChampionSO != null)
        {
            // The cast truncates, so a slider value of 512.7 saves health 512.
            int flooredValue = (int)this.sliderHealth.value;
            _currentChampionSO.health = flooredValue;
        }
    }

    public void OnSliderDamageChanged(float newValue)
    {
        if (_currentChampionSO != null)
        {
            _currentChampionSO.attackDamage = (int)newValue;
        }
    }

    public void OnSliderAttackRangeChanged(float newValue)
    {
        if (_currentChampionSO != null)
        {
            // Converted back with EspaceLolToUni, the reverse of the EspaceUniToLol call in
            // UpdateScreenStats.
            _currentChampionSO.attackRange = EasingUtil.EspaceLolToUni(newValue);
        }
    }
    public void OnSliderProjectileSpeedChanged(float newValue)
    {
        if (_currentChampionSO != null)
        {
            Debug.Log($"Saving {newValue} to {EasingUtil.EspaceLolToUni(newValue)}");
            _currentChampionSO.projectileSpeed = EasingUtil.EspaceLolToUni(newValue);
        }
    }
    public void OnSliderAttackSpeedChanged(float newValue)
    {
        if (_currentChampionSO != null)
        {
            _currentChampionSO.attackSpeed = newValue;
        }
    }

    public void OnAcceptPopUpButton()
    {
        PopupsManager.instance.Close();
    }
    
    public void OnCloseButton()
    {
        PopupsManager.instance.Close();
    }

    /// <summary>
    /// Replaces the edited object with a fresh clone of the playable champion that has the same
    /// keyName, so later edits go to the clone and the object given to SetChampionToDisplay keeps
    /// its earlier edits. No event is raised here; listeners next get the clone from OnDisable.
    /// </summary>
    public void OnDefaultChampConfiguration()
    {
        _currentChampionSO = ChampionManager.GetPlayableChampion(_currentChampionSO.keyName).Clone();
        UpdateScreenStats(_currentChampionSO);
    }
}
