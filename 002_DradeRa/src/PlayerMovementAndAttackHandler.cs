/*
 * Turns mouse input events into champion orders: plain clicks walk or attack, the attack-move key
 * arms an attack-move whose next click walks toward a chosen enemy, and the stop event idles the
 * champion. Initialize must run once before any input, because it looks up the idle counter and
 * aim marker and subscribes every handler; a second call would subscribe each handler twice.
 * attackMoveEnabled and _attackAreaBeingShown together decide whether the champion's attack area
 * stays visible, so either an armed attack-move or a held stats menu keeps it on. An optional
 * movement restriction, set through SetMovementRestriction, rejects clicks outside its range.
 */
using UnityEngine;
using UnityEngine.AI;

public class PlayerMovementAndAttackHandler
{
    private ChampionController _championController;
    private PlayerMouseInputController _mouseInputController;
    private PlayerWASDInputController _wasdInputController;
    private IdleCounter _idleCounter;
    private AimTargetController _aimTargetController;
    private MovementRestrictionHandler _movementRestrictionHandler;
    public bool attackMoveEnabled { get; private set; }
    private bool _attackAreaBeingShown;
    
    /// <summary>
    /// Compared with a squared distance, so a click closer than about 0.87 units (the square root
    /// of 0.75) is ignored unless the pathfinder is already moving.
    /// </summary>
    private const float SQR_DISTANCE_MOVEMENT_MIN = 0.75f;

    public PlayerMovementAndAttackHandler(ChampionController championController,
        PlayerMouseInputController mouseInputController, PlayerWASDInputController wasdInputController)
    {
        _championController = championController;
        _mouseInputController = mouseInputController;
        _wasdInputController = wasdInputController;
    }

    public void Initialize()
    {
        _idleCounter = Object.FindObjectOfType<IdleCounter>();
        _aimTargetController = Object.FindObjectOfType<AimTargetController>();
        // Move and Attack both listen to OnClick. Move returns when an actor is hovered and Attack
        // returns when none is, so exactly one of them handles each click.
        _mouseInputController.OnClick += Move;
        _mouseInputController.OnStop += Stop;
        _mouseInputController.OnClick += Attack;
        _mouseInputController.OnAttackMove += PrepareAttackMove;
        _mouseInputController.OnAttackMoveClick += AttackMove;
        _mouseInputController.OnTryToAutoAttack += TryExecuteAttackMove;
        _mouseInputController.OnShowAdvancedStatsClick += ShowAttackAreaFromMenu;

        // The WASD controller is optional, so its stats-menu event is wired only when one was
        // given.
        if (_wasdInputController != null)
        {
            _wasdInputController.OnShowAdvancedStatsClick += ShowAttackAreaFromMenu;
        }
    }

    private void Move(Vector3 clickedPosition, Actor _hoveredActor)
    {
        if (_hoveredActor != null)
            return;

        GetPlayerIfNeeded();

        // A disabled restriction handler counts as no restriction.
        if (_movementRestrictionHandler != null && _movementRestrictionHandler.enabled && !_movementRestrictionHandler.PositionInRange(clickedPosition))
        {
            _aimTargetController.ShowAim(clickedPosition, false, AimTargetSprite.WrongClick);
            return;
        }

        // True only on the frame the move key goes down. Holding the button keeps re-walking
        // without redrawing the aim marker, and the idle counter gets false on those frames.
        bool wasSfxPlayed = InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick);
        
        // Example: a click 0.8 units away gives a sqrMagnitude of 0.64, which is below 0.75. It is
        // skipped while standing still but still redirects a champion that is already moving.
        if ((clickedPosition - _championController.transform.position).sqrMagnitude > SQR_DISTANCE_MOVEMENT_MIN ||
            _championController.Pathfinder.IsMoving())
        {
            _championController.ToWalk(clickedPosition);
            
            if (wasSfxPlayed)
            {
                _aimTargetController.ShowAim(clickedPosition, false, AimTargetSprite.Default);
            }

            _idleCounter?.AddSeconds(wasSfxPlayed);
            // Any accepted walk cancels an armed attack-move.
            ToggleOffAttackMove();
        }
    }
    
    private void Stop()
    {
        GetPlayerIfNeeded();
        _championController.ToIdle();
    }
    
    private void Attack(Vector3 clickedPosition, Actor _hoveredActor)
    {
        if (_hoveredActor == null)
            return;
        
        // Only the Enemies or Monsters tags start an attack. Any other hovered actor, or a
        // champion that cannot attack, falls through to a plain walk to the clicked point.
        if ((_hoveredActor.CompareTag("Enemies") || _hoveredActor.CompareTag("Monsters")) &&
            _championController.GetCanAttack())
        {
            ToggleOffAttackMove();
            _championController.ToAttack(_hoveredActor);
            return;
        }

        Move(clickedPosition, null);
    }

    private void AttackMove(Vector3 clickedPosition, Actor _hoveredActor)
    {
        // The armed flag is cleared first so the attack area can hide even if the order below is
        // rejected.
        ToggleOffAttackMove();

        // Hovering an enemy attacks it directly; the Monsters tag is not checked here, unlike in
        // Attack.
        if (_hoveredActor != null && _hoveredActor.CompareTag("Enemies"))
        {
            _championController.ToAttack(_hoveredActor);
            return;
        }

        // Searches for an enemy near the click; null means the walk has no target.
        Actor actor = AttackMoveTargetSelector.FindEnemyAttackMove(_championController, clickedPosition);
        _idleCounter?.AddSeconds(true);

        if (_movementRestrictionHandler != null && _movementRestrictionHandler.enabled)
        {
            // With a restriction active, an out-of-range click is still accepted when an enemy was
            // found. Otherwise it is rejected with the wrong-click marker.
            if (!_movementRestrictionHandler.PositionInRange(clickedPosition) && actor == null)
            {
                _aimTargetController.ShowAim(clickedPosition, true, AimTargetSprite.WrongClick);
                return;
            }
            
            _aimTargetController.ShowAim(clickedPosition, true, AimTargetSprite.Default);
            _championController.ToWalkAttack(clickedPosition, actor);
            return;
        }

        _championController.ToWalkAttack(clickedPosition, actor);
        _aimTargetController.ShowAim(clickedPosition, true, AimTargetSprite.Default);
    }

    private void TryExecuteAttackMove(Vector3 clickedPosition, Actor _hoveredActor)
    {
        // Runs an attack-move only while one is armed and the champion can attack.
        if (!_championController.GetCanAttack() || !attackMoveEnabled)
            return;

        AttackMove(clickedPosition, _hoveredActor);
    }

    private void PrepareAttackMove()
    {
        // Arming while already armed is ignored, and so is arming when the champion cannot attack.
        if (!_championController.GetCanAttack() || attackMoveEnabled)
            return;

        attackMoveEnabled = true;
        ShowAttackArea();
    }

    private void ToggleOffAttackMove()
    {
        attackMoveEnabled = false;
        HideAttackArea();
    }

    private void ShowAttackAreaFromMenu(bool activeState)
    {
        // Stored before hiding so that HideAttackArea sees the menu as released.
        _attackAreaBeingShown = activeState;

        if (activeState)
        {
            ShowAttackArea();
            return;
        }
        HideAttackArea();
    }

    private void ShowAttackArea()
    {
        if (_championController == null || _championController._attackArea == null)
            return;

        _championController._attackArea.SetVisible(true);
    }

    private void HideAttackArea()
    {
        // The area stays visible while the armed attack-move or the held stats menu still wants
        // it, so callers clear their own flag before calling this.
        if (attackMoveEnabled || _attackAreaBeingShown)
            return;

        if (_championController == null || _championController._attackArea == null)
            return;

        _championController._attackArea.SetVisible(false);
    }

    private void GetPlayerIfNeeded()
    {
        // Falls back to the scene's player champion when none was given.
        if (_championController == null)
            _championController = MobaTrainingParent.GetChampionPlayer();
    }

    /// <summary>
    /// Passing null removes the restriction, since every check tests for null first.
    /// </summary>
    public void SetMovementRestriction(MovementRestrictionHandler movementRestrictionHandler)
    {
        _movementRestrictionHandler = movementRestrictionHandler;
    }
}
