using TMPro;
using UnityEngine;

/// <summary>
/// The orb in the middle of the kiting warm-up. Clicking it with its key spawns the targets, and
/// it stays for the whole training: a wrong key or running out of lifetime counts as a failure and
/// the orb only starts its lifetime again, instead of being removed like other click targets.
/// </summary>
public class KitingWarmupCentralOrb : BaseClickTarget
{
    [SerializeField] private TMP_Text _keyText;

    private float _orbLifetime;

    public override void InitializeTarget(ITargetSolver targetSolver, float lifeTime, KeyAction interactKeyAction)
    {
        base.InitializeTarget(targetSolver, lifeTime, interactKeyAction);
        _orbLifetime = lifeTime;
        _targetType = ETargetTypes.Click;
        if (_keyText != null)
        {
            _keyText.text = KeyMapHelperUI.GetKeyAvailableActionUI(interactKeyAction, true, true);
        }
    }

    protected override void Update()
    {
        _lifetime -= Time.deltaTime;
        if (_lifetime <= 0)
        {
            // The solver's failure only counts it, so the orb starts its lifetime again itself.
            _targetSolver.AddFailure(_targetType, EFailureType.Disappear);
            RestartOrb(_orbLifetime);
        }
    }

    public override void OnClick(KeyAction keyAction = KeyAction.none)
    {
        if (keyAction == _interactKeyAction || keyAction == KeyAction.none)
        {
            // The solver restarts the orb and spawns the targets.
            _targetSolver.AddSuccess(_targetType);
        }
        else
        {
            _targetSolver.AddFailure(_targetType, EFailureType.Missclick);
        }
    }

    /// <summary>
    /// Starts a new lifetime; the given one is also used for the restarts that follow.
    /// </summary>
    public void RestartOrb(float lifeTime)
    {
        _orbLifetime = lifeTime;
        _lifetime = lifeTime;
    }
}
