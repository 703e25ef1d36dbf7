/// <summary>
/// Picks the mouse cursor sprite from the attack-move flag and the hovered actor's tag, then hands
/// it to CursorController. UpdateCursor does nothing while input is disabled or a popup is open,
/// leaving the current cursor unchanged.
/// </summary>
public class CursorHandler
{
    private PlayerMovementAndAttackHandler _playerMovementAndAttackHandler;
    private ChampionController _championController;
    
    public CursorHandler(PlayerMovementAndAttackHandler movementAndAttackHandler, ChampionController championController)
    {
        _playerMovementAndAttackHandler = movementAndAttackHandler;
        _championController = championController;
    }

    public void UpdateCursor()
    {
        if (_championController.IsInputEnabled() && PopupsManager.instance.currentPopup == null)
        {
            UpdateCursorState(CameraController.mouseRayCastData.hoveredActor);
        }
    }

    private void UpdateCursorState(Actor _hoveredActor)
    {
        if (_playerMovementAndAttackHandler == null)
        {
            return;
        }

        CursorSprite newCursor = CursorSprite.Default;

        // Attack-move wins over anything hovered. Among tags, "Allies" gives the ally cursor and
        // "Enemies" or "Monsters" the enemy cursor, while any other tag or no hover keeps the
        // default.
        if (_playerMovementAndAttackHandler.attackMoveEnabled)
        {
            newCursor = CursorSprite.MoveAttack;
        }
        else if (_hoveredActor != null)
        {
            if (_hoveredActor.CompareTag("Allies"))
            {
                newCursor = CursorSprite.Allies;
            }
            else if (_hoveredActor.CompareTag("Enemies") || _hoveredActor.CompareTag("Monsters"))
            {
                newCursor = CursorSprite.Enemies;
            }
        }
        
        CursorController.instance.SetCursor(newCursor);
    }
}
