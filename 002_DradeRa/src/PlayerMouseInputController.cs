/*
 * Turns mouse and key state into movement, attack and selection events each time ProcessInput
 * runs. It first copies the hovered actor and the terrain hit from CameraController's shared
 * raycast data and reports the hover. Then it raises stop, click, attack-move, select, auto-attack
 * and stats-menu events for subscribers. A held move key raises OnClick again at a throttled rate.
 */
using UnityEngine;

public class PlayerMouseInputController : APlayerInputComponent
{
    public Delegates.VoidVoidDelegate OnStop;

    public Delegates.VoidVector3ActorDelegate OnClick;

    public Delegates.VoidVector3ActorDelegate OnAttackMoveClick;

    public Delegates.VoidVoidDelegate OnAttackMove;
    
    public Delegates.VoidVector3ActorDelegate OnSelectClick;
    
    public Delegates.VoidVector3ActorDelegate OnTryToAutoAttack;
    
    public Delegates.VoidActorDelegate OnHover;
    
    public Delegates.VoidBoolDelegate OnShowAdvancedStatsClick;
    
    /// <summary>
    /// Minimum gap in seconds between repeated OnClick calls while the move key is held.
    /// </summary>
    private const float CLICK_TIME_DELAY = 0.25f;

    private float _nextDestinationTime;
    
    protected Actor _hoveredActor;
    
    protected Vector3 _hitTerrainPosition;

    public PlayerMouseInputController(ChampionController championController) : base(championController) {
    }

    protected override void ProcessInput()
    {
        ProcessRaycast();
        OnHover?.Invoke(_hoveredActor);

        if (InputManager.GetKeyDown(KeyAction.evtPlayerStopPosition)) {
            OnStop?.Invoke();
        }

        // With no hovered actor and Vector3.down as the terrain position, the frame is treated as
        // having no hit, so only hover and stop are processed.
        if (_hoveredActor == null && _hitTerrainPosition == Vector3.down) {
            return;
        }
        
        Vector3 position = _hitTerrainPosition;

        // A move click fires only when the attack-move click key is not also held.
        if (InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick) && !InputManager.GetKey(KeyAction.evtPlayerAttackMoveClick)) {
            OnClick?.Invoke(position, _hoveredActor);
        }

        if (InputManager.GetKeyDown(KeyAction.evtPlayerAttackMove)) {
            OnAttackMove?.Invoke();
        }
        
        // When attack-move is set to left click, the select key raises OnAttackMoveClick instead.
        if (InputManager.GetKeyDown(KeyAction.evtPlayerAttackMoveClick) && !InputManager.GetAttackMoveToLeftClick()) {
            OnAttackMoveClick?.Invoke(position, _hoveredActor);
        }

        if (InputManager.GetKeyDown(KeyAction.evtPlayerSelectClick)) {
            if (InputManager.GetAttackMoveToLeftClick()) {
                OnAttackMoveClick?.Invoke(position, _hoveredActor);
            }

            // Reaches the movement handler through the PlayerInputDistributor on the champion's
            // GameObject.
            if(_championController.GetComponent<PlayerInputDistributor>().MovementAndAttackHandler.attackMoveEnabled) {
                OnTryToAutoAttack?.Invoke(position, _hoveredActor);
            }
            
            OnSelectClick?.Invoke(position, _hoveredActor);
        }

        // Example: with the key held from Time.time 3.0, OnClick fires at 3.0 and then no earlier
        // than 3.25, 3.5 and so on. On the press frame, this branch and the press branch above can
        // both fire.
        if (InputManager.GetKey(KeyAction.evtPlayerMoveClick) && !InputManager.GetKey(KeyAction.evtPlayerAttackMoveClick) && Time.time >= _nextDestinationTime) {
            OnClick?.Invoke(position, _hoveredActor);
            _nextDestinationTime = Time.time + CLICK_TIME_DELAY;
        }

        if (InputManager.GetKeyDown(KeyAction.evtShowCharacterMenu)) {
            OnShowAdvancedStatsClick?.Invoke(true);
        }
        else if (InputManager.GetKeyUp(KeyAction.evtShowCharacterMenu)) {
            OnShowAdvancedStatsClick?.Invoke(false);
        }
    }

    public override void OnInputDisabled()
    {
        // Hides the stats view when input is turned off, so a menu key that is still held does not
        // leave it open.
        OnShowAdvancedStatsClick?.Invoke(false);
    }

    public override void OnInputEnabled()
    {
    }
    
    private void ProcessRaycast() {
        var raycastData = CameraController.mouseRayCastData;
        _hoveredActor = raycastData.hoveredActor;
        _hitTerrainPosition = raycastData.hitTerrainPosition;
    }
}
