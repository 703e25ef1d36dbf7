/*
 * HUD controls for the player champion's movement restriction: a range slider, a recommended-range
 * toggle and an enable toggle. Initialize must run first; it finds the handler on the champion
 * from MobaTrainingParent, wires the slider, and loads the three controls from InputManager
 * without firing their callbacks. The public methods forward later control changes to that handler
 * and show or hide its range for a while so the player sees the effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovementRestrictionHUDManager : MonoBehaviour
{
    [SerializeField] private Slider _mouseRestrictionSlider;
    [SerializeField] private Toggle _setRecommendedMouseRestrictionRange;
    [SerializeField] private Toggle _setEnabled;
    /// <summary>
    /// Used as both slider value and handler range whenever the recommended toggle is on.
    /// </summary>
    private int _recommendedRange = 600;
    private Actor _championPlayer;
    private MovementRestrictionHandler _movementRestrictionHandler;
    [SerializeField] private System.Collections.Generic.List<GameObject> _movementRestrictionSettingsElements;

    public void Initialize()
    {
        _championPlayer = MobaTrainingParent.GetChampionPlayer();
        _movementRestrictionHandler = _championPlayer != null ? _championPlayer.GetComponent<MovementRestrictionHandler>() : null;
        // If no champion or handler exists, the controls stay unwired and keep their scene values.
        if (_movementRestrictionHandler == null)
        {
            return;
        }

        // Removing first keeps repeated Initialize calls from stacking duplicate listeners.
        _mouseRestrictionSlider.onValueChanged.RemoveListener(UpdateRange);
        _mouseRestrictionSlider.onValueChanged.AddListener(UpdateRange);

        // SetValueWithoutNotify avoids calling UpdateRange here, which would clear the recommended
        // toggle just loaded.
        _mouseRestrictionSlider.SetValueWithoutNotify(InputManager.GetIsMovementRestrictionRangeRecommended() ?
            _recommendedRange :
            InputManager.GetMovementRestrictionRange());

        _setRecommendedMouseRestrictionRange.SetIsOnWithoutNotify(InputManager.GetIsMovementRestrictionRangeRecommended());
        _setEnabled.SetIsOnWithoutNotify(InputManager.GetMovementRestrictionIsEnabled());

        SetMouseConfigurationVisibility();
    }

    private void UpdateRange(float value)
    {
        _movementRestrictionHandler.UpdateRange((int)value);
        // Any manual slider move means the range is no longer the recommended one.
        _setRecommendedMouseRestrictionRange.SetIsOnWithoutNotify(false);
    }
    
    public void OnSetRecommended()
    {

        // Only when hidden: the handler's coroutines are cleared before the timed show-and-hide
        // starts again.
        if (!_movementRestrictionHandler.IsRangeVisible())
        {
            _movementRestrictionHandler.StopAllCoroutines();
            _movementRestrictionHandler.ShowAndHideAfterSeconds();
        }

        if (_setRecommendedMouseRestrictionRange.isOn)
        {
            _mouseRestrictionSlider.SetValueWithoutNotify(_recommendedRange);
            _movementRestrictionHandler.UpdateRange(_recommendedRange);
        }

        // Turning recommended off keeps the current range; only the flag is passed on.
        _movementRestrictionHandler.SetRecommendedValue(_setRecommendedMouseRestrictionRange.isOn);
    }

    public void OnChangeState()
    {
        _movementRestrictionHandler.enabled = _setEnabled.isOn;
        SetMouseConfigurationVisibility();

        if (_setEnabled.isOn && !_movementRestrictionHandler.IsRangeVisible())
        {
            _movementRestrictionHandler.StopAllCoroutines();
            _movementRestrictionHandler.ShowAndHideAfterSeconds();
        }
    }

    private void SetMouseConfigurationVisibility()
    {
        // Every settings element is shown only while the enable toggle is on.
        foreach (var element in _movementRestrictionSettingsElements)
        {
            element.SetActive(_setEnabled.isOn);
        }
    }

    public void OnStartInteractSlider()
    {
        // A range already shown stays up because the handler's coroutines are stopped;
        // StopInteract starts the delayed hide when the drag ends.
        if (_movementRestrictionHandler.IsRangeVisible())
        {
            _movementRestrictionHandler.StopAllCoroutines();
        }
        else
        {
            _movementRestrictionHandler.ShowRange();
        }
    }

    public void StopInteract()
    {
        _movementRestrictionHandler.HideRangeAfterSeconds();
    }
}
