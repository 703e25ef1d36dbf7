/*
 * Drives one ability slot on the HUD from a bound BaseCasteable. SetCasteable shows its sprite and
 * key label and subscribes five handlers to it and its cooldown handler. RemoveCasteable and
 * OnDestroy take those handlers off again. Cooldown events start a coroutine that polls the
 * remaining cooldown each frame to drive a radial mask and countdown text, then plays a short
 * flash when it ends. Update separately refreshes the active-effect border and the unavailable
 * overlay from the casteable's state every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CasteableSlotUI : MonoBehaviour
{
    public KeyAction keyAction;
    [SerializeField] private Image _abilityImage;
    [SerializeField] private GameObject _cooldownMaskObject;
    [SerializeField] private Image _cooldownRadialMask;
    [SerializeField] private TMP_Text _cooldownText;
    [SerializeField] private TMP_Text _keyBindText;
    [SerializeField] private Image _cooldownResetMask;
    [SerializeField] private CanvasGroup _cooldownResetCanvasGroup;

    [Header("Availability")]
    [Tooltip("Shown over the icon while the casteable is off cooldown but its own requirements are not met")]
    [SerializeField] private Image _unavailableOverlay;

    [Header("Active effect")]
    [Tooltip("Border drained around the icon while the casteable's active effect runs.")]
    [SerializeField] private UIBorderProgress _activeEffectBorder;

    /// <summary>
    /// The bound casteable; null means the slot is empty. All five event subscriptions are made on
    /// this instance, so it must only be replaced through SetCasteable or RemoveCasteable.
    /// </summary>
    private BaseCasteable _casteable;
    /// <summary>
    /// Sprite the icon has in the prefab, restored by RemoveCasteable when the slot is emptied.
    /// </summary>
    private Sprite _defaultImage;
    /// <summary>
    /// Total length of the refresh flash; half is spent fading in and half fading out.
    /// </summary>
    const float REDUCE_CD_FLASH_SECONDS = 0.1f;

    /// <summary>
    /// Removes the same five handlers that SetCasteable adds, so a destroyed slot is never called
    /// back by a casteable that outlives it. Unlike RemoveCasteable, it leaves the visuals alone.
    /// </summary>
    public void OnDestroy()
    {
        if (_casteable == null)
        {
            return;
        }

        _casteable.OnCasteableDataChanged -= SetImage;
        _casteable.OnEnableRecast -= ResetCooldown;
        _casteable.OnDisableRecast -= SetOnCooldownCallback;
        _casteable.CooldownHandler.OnAbilityOnCooldown -= SetOnCooldownCallback;
        _casteable.CooldownHandler.OnAbilityReducedCooldown -= ReduceCooldownCallback;
    }

    private void Awake()
    {
        // Caches the starting sprite before any casteable can overwrite it.
        _defaultImage = _abilityImage.GetComponent<Image>().sprite;
    }

    private void Update()
    {
        // An empty slot skips both refreshes, leaving the border and overlay as RemoveCasteable
        // left them.
        if (!_casteable)
        {
            return;
        }

        RefreshActiveEffect();
        RefreshUnavailableOverlay();
    }

    // Indicates how much of the active-effect window is left and switches the border off once the
    // effect has run out.
    private void RefreshActiveEffect()
    {
        float remaining = _casteable.ActiveEffectRemainingTime;
        bool isActive = remaining > 0f;
        // SetActive is only called when the state actually changes.
        if (_activeEffectBorder.gameObject.activeSelf != isActive)
        {
            _activeEffectBorder.gameObject.SetActive(isActive);
        }

        if (isActive)
        {
            // The fraction of the effect still left, e.g. 2 s remaining of an 8 s effect gives
            // 0.25. UIBorderProgress clamps it to 0..1.
            _activeEffectBorder.Progress = remaining / _casteable.ActiveEffectDuration;
        }
    }

    // Shown whenever the casteable is not usable right now but is still off cooldown. A casteable
    // on cooldown carries its own overlay.
    private void RefreshUnavailableOverlay()
    {
        // True only when the casteable cannot be cast, is not cooling down, has no recast pending
        // and has no active effect running. Each of those states has its own visual, so the
        // overlay stays off while any of them holds.
        bool isUnavailable = !_casteable.CanBeCast
                             && !_casteable.IsOnCooldown
                             && !_casteable.CanRecast
                             && _casteable.ActiveEffectRemainingTime <= 0f;
        if (_unavailableOverlay.gameObject.activeSelf != isUnavailable)
        {
            _unavailableOverlay.gameObject.SetActive(isUnavailable);
        }
    }

    public void SetCasteable(BaseCasteable casteable)
    {
        if (_casteable)
        {
            // Unsubscribes from the previous casteable and clears the slot's visuals before
            // binding the new one.
            RemoveCasteable();
        }

        if (casteable == null)
        {
            // Passing null leaves the slot empty after the old casteable has been removed.
            return;
        }

        _casteable = casteable;
        SetImage(_casteable.CasteableData.abilitySprite);
        SetKeyBindingText();
        _casteable.OnCasteableDataChanged += SetImage;
        _casteable.OnEnableRecast += ResetCooldown;
        _casteable.OnDisableRecast += SetOnCooldownCallback;
        _casteable.CooldownHandler.OnAbilityOnCooldown += SetOnCooldownCallback;
        _casteable.CooldownHandler.OnAbilityReducedCooldown += ReduceCooldownCallback;
        
        // A casteable that is already cooling down when bound starts its countdown at once,
        // instead of waiting for the next cooldown event.
        if (_casteable.IsOnCooldown && casteable != null)
        {
            SetOnCooldownCallback();
        }
    }

    public void SetImage(Sprite spellSprite)
    {
        _abilityImage.sprite = spellSprite;
    }

    public void SetKeyBindingText()
    {
        var keyText = InputManager.GetKeyCodeStringByAction(keyAction);
        if (_keyBindText == null)
        {
            return;
        }

        _keyBindText.text = keyText;
        // Hides the key label's parent when the action has no key text, e.g. when nothing is bound
        // to it.
        _keyBindText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(keyText));
    }

    public void RemoveCasteable()
    {
        if (_casteable == null)
        {
            return;
        }
        
        _casteable.OnCasteableDataChanged -= SetImage;
        _casteable.OnEnableRecast -= ResetCooldown;
        _casteable.OnDisableRecast -= SetOnCooldownCallback;
        _casteable.CooldownHandler.OnAbilityOnCooldown -= SetOnCooldownCallback;
        _casteable.CooldownHandler.OnAbilityReducedCooldown -= ReduceCooldownCallback;
        
        // Every cooldown, flash, overlay and border visual is reset below, so a reused slot starts
        // clean.
        _casteable = null;
        SetImage(_defaultImage);
        _cooldownText.text = string.Empty;
        _cooldownMaskObject.SetActive(false);
        _cooldownRadialMask.fillAmount = 0f;
        _cooldownResetMask.gameObject.SetActive(false);
        _cooldownResetCanvasGroup.alpha = 0f;
        _unavailableOverlay.gameObject.SetActive(false);
        _activeEffectBorder.gameObject.SetActive(false);
        // Stops any running countdown and flash coroutines, which would otherwise read the
        // now-null casteable.
        StopAllCoroutines();
    }

    private void SetOnCooldownCallback()
    {
        // Passes the full cooldown from the casteable data, which the countdown uses as the
        // denominator of the fill fraction.
        SetOnCooldown(_casteable.CasteableData.coolDown);
    }

    private void SetOnCooldown(float seconds)
    {
        _cooldownMaskObject.gameObject.SetActive(true);
        StartCoroutine(ShowCooldownCoroutine(seconds));
    }

    private System.Collections.IEnumerator ShowCooldownCoroutine(float seconds)
    {
        // If the cooldown has already run out, the coroutine skips straight to the reset flash.
        if (_casteable.CooldownHandler.GetRemainingCooldown() == 0)
        {
            ResetCooldown();
            yield break;
        }

        var remainingCooldown = _casteable.CooldownHandler.GetRemainingCooldown();
        // Polls the handler once per frame. The last pass may read a value at or below zero, which
        // is why the text value is clamped.
        while (remainingCooldown > 0)
        {
            remainingCooldown = _casteable.CooldownHandler.GetRemainingCooldown();
            SetCooldownText(Mathf.Clamp(remainingCooldown, 0, float.MaxValue));
            // The fill is the remaining share of the full cooldown, e.g. 3 s left of 10 gives 0.3.
            SetCooldownGraphic(CalculatePercentage(seconds, remainingCooldown));

            yield return null;
        }
        ResetCooldown();
    }

    private void ResetCooldown()
    {
        // Fills the radial mask completely before its parent mask object is hidden. OnEnableRecast
        // also routes here.
        _cooldownRadialMask.fillAmount = 1;
        StartCoroutine(AbilityRefreshAnimationCoroutine());
        _cooldownMaskObject.gameObject.SetActive(false);
    }

    private void ReduceCooldownCallback()
    {
        // A reduced cooldown only plays the flash; the running countdown picks up the new
        // remaining time on its next poll.
        StartCoroutine(AbilityRefreshAnimationCoroutine());
    }

    private System.Collections.IEnumerator AbilityRefreshAnimationCoroutine()
    {
        float currentTime = 0;
        // With 0.1 s the fade-in lasts 0.05 s. At 0.075 s the alpha is back down to 0.5. The
        // timing uses scaled delta time.
        float halfDuration = REDUCE_CD_FLASH_SECONDS / 2;
        _cooldownResetMask.gameObject.SetActive(true);
        _cooldownResetCanvasGroup.alpha = 0f;
        while (currentTime < REDUCE_CD_FLASH_SECONDS)
        { 
            if (currentTime < halfDuration)
            {
                _cooldownResetCanvasGroup.alpha = Mathf.Lerp(0f, 1f, currentTime / halfDuration);
            }
            else
            {
                _cooldownResetCanvasGroup.alpha = Mathf.Lerp(1f, 0f, (currentTime - halfDuration) / halfDuration);
            }
            
            currentTime += Time.deltaTime;
            yield return null;
        }
        
        _cooldownResetMask.gameObject.SetActive(false);
    }

    private float CalculatePercentage(float max, float remaining)
    {
        return remaining / max;
    }

    private void SetCooldownText(float remainingSeconds)
    {
        // If the countdown is less than 1 second, show one decimal place at first tenth
        var seconds = remainingSeconds >= 1 ? Mathf.Ceil(remainingSeconds) : remainingSeconds;
        // Values of 1 or more are rounded up, so 2.3 shows "3". Below that, 0.95 is above 0.9 and
        // formats as "1", while 0.42 formats as "0.4".
        _cooldownText.text = seconds.ToString(seconds > 0.9f ? "0" : "0.0");
    }

    private void SetCooldownGraphic(float percentage)
    {
        _cooldownRadialMask.fillAmount = percentage;
    }
}
