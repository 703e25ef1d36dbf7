/// <summary>
/// Base for per-frame player input handlers. Update runs the subclass's ProcessInput only while the
/// champion controller reports input enabled and no popup is open. Subclasses may override
/// CanProcessInput to add their own conditions.
/// </summary>
public abstract class APlayerInputComponent
{
    protected ChampionController _championController;
    
    protected APlayerInputComponent(ChampionController championController)
    {
        _championController = championController;
    }
    
    public void Update()
    {
        if (!CanProcessInput())
        {
            return;
        }

        ProcessInput();
    }

    protected virtual bool CanProcessInput()
    {
        return _championController.IsInputEnabled() && PopupsManager.instance.currentPopup == null;
    }
    
    protected abstract void ProcessInput();
    public abstract void OnInputDisabled();
    public abstract void OnInputEnabled();
}
