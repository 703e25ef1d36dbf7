/// <summary>
/// UI that animates for a given duration, can be shown or hidden, reports its visibility and raises
/// start and complete events.
/// </summary>
public interface IUIDurationAnimatable
{
    void Play(float duration);
    void Show();
    void Hide();
    bool IsVisible();
    event Delegates.VoidVoidDelegate OnAnimationStart;
    event Delegates.VoidVoidDelegate OnAnimationComplete;
}
