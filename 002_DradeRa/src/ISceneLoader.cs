/// <summary>
/// Controls scene changes: setup, marking the next scene ready, reporting load progress and
/// transitioning out, with events for the scene change and the end of the transition.
/// </summary>
public interface ISceneLoader
{
    event Delegates.VoidVoidDelegate OnChangeSceneEvent;
    event Delegates.VoidVoidDelegate OnTransitionEnd;

    void Initialize();
    void SetNewSceneReadyToLoad();
    void TransitionOut();
    void LoadingProgress(float value);
}
