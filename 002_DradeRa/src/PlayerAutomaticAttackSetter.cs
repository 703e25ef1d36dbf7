/*
 * Keeps the player's attack-on-idle flag matched to InputManager's setting. The flag is applied
 * once in Initialize and again each time the settings popup closes.
 */
using UnityEngine;

public class PlayerAutomaticAttackSetter
{
    private Actor _playerActor;

    public PlayerAutomaticAttackSetter(Actor playerActor)
    {
        _playerActor = playerActor;
    }

    public void Initialize() {
        SettingsPopUpHandler.Instance.OnCloseSettingsPopUpEvent += SetAutomaticAttack;
        SetAutomaticAttack();
    }

    public void SetAutomaticAttack() {
        _playerActor.AutomaticAttackHandler.SetAutomaticAttackOnIdle(InputManager.GetAutomaticAttack());
    }
}
