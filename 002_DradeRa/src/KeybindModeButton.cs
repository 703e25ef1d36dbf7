using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Standalone button that switches the movement input mode (WASD or mouse),
/// including when used inside a settings popup.
///
/// SETUP:
///   1. Add this component to any GameObject with a child that holds a Button.
///   2. Set targetMode to Mouse or WASD in the Inspector.
///   3. Set selectedColor to tint the button when its mode is active.
///
/// BEHAVIOUR:
///   - Active mode tints the button with selectedColor and disables it (already selected).
///   - Inactive mode keeps the button's default colors and switches to the target mode on click.
///     Inside a settings popup only the draft mode changes; otherwise
///     PlayerInputDistributor.SetMovementMode() applies it.
///   - Updates live when OnKeyMapLoaded fires (covers non-popup toggles too).
/// </summary>
public class KeybindModeButton : MonoBehaviour
{
    public enum InputMode { Mouse, WASD }

    [Tooltip("Which mode should this button activate?")]
    public InputMode targetMode;
    
    private Button _button;
    [SerializeField]
    private Color selectedColor;

    private ColorBlock _defaultColors;
    void Awake()
    {
        // The Button may sit on a child object. Its starting colors are saved so the inactive look
        // can be restored exactly.
        _button = GetComponentInChildren<Button>();
        _defaultColors = _button.colors;
        _button.onClick.AddListener(OnButtonClick);
    }

    void OnEnable()
    {
        // Subscribed while enabled and unsubscribed in OnDisable, so a disabled or destroyed
        // button gets no events.
        InputManager.OnKeyMapLoaded += UpdateVisuals;
        UpdateVisuals();
    }

    void OnDisable()
    {
        InputManager.OnKeyMapLoaded -= UpdateVisuals;
    }
    public void UpdateVisuals()
    {
        if (_button == null) return;

        // Respect an open settings popup's draft state if it exists
        bool isWasd = PlayerDB.userData.settings.UseWASDMovement;
        // A popup among the parents is tried first, then any popup in the scene. That lets a
        // button outside the popup still show the draft mode.
        var popup = GetComponentInParent<SettingsPopUp>();
        if (popup == null)
            popup = FindObjectOfType<SettingsPopUp>();
        if (popup != null)
            isWasd = popup.IsDraftMovementModeWasd();

        // True when this button's mode matches the current one, for example targetMode WASD while
        // WASD is on.
        bool isActive = (targetMode == InputMode.WASD) == isWasd;

        if (isActive)
        {
            // Turning off the Button component blocks clicks on the mode that is already active,
            // while the tint stays visible.
            _button.enabled = false;
            var tintedColors = _defaultColors;
            tintedColors.normalColor      = selectedColor;
            tintedColors.highlightedColor = selectedColor;
            tintedColors.selectedColor    = selectedColor;
            _button.colors = tintedColors;
        }
        else
        {
            _button.enabled = true;
            _button.colors  = _defaultColors;
        }
    }

    private void OnButtonClick()
    {
        bool wasd = targetMode == InputMode.WASD;

        // Inside a popup — update the tentative draft, don't apply until Save
        var popup = GetComponentInParent<SettingsPopUp>();
        if (popup == null)
            popup = FindObjectOfType<SettingsPopUp>();
        if (popup != null)
        {
            // Only the draft changes; nothing is saved or applied from here.
            popup.SetDraftMovementMode(wasd);
            return;
        }

        // Outside the popup — apply immediately
        var distributor = FindObjectOfType<PlayerInputDistributor>();
        if (distributor != null)
        {
            // The view is updated by hand right after this call, so it does not depend on
            // OnKeyMapLoaded firing.
            distributor.SetMovementMode(wasd, false);
            UpdateVisuals();
            return;
        }

        // Fallback: write directly
        if (PlayerDB.userData.settings.UseWASDMovement != wasd)
        {
            PlayerDB.userData.settings.UseWASDMovement = wasd;
            InputManager.LoadKeyMap();
        }
    }
}
