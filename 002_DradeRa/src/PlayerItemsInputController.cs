/*
 * An input component for items whose input and toggle handlers do nothing; it only keeps the
 * champion controller it was built with.
 */
using UnityEngine;

public class PlayerItemsInputController : APlayerInputComponent
{
    public PlayerItemsInputController(ChampionController championController) : base(championController) {
        _championController = championController;
    }

    protected override void ProcessInput()
    {
    }

    public override void OnInputDisabled()
    {
    }

    public override void OnInputEnabled()
    {
    }
}
