/*
 * Base for timed, stackable states on an actor. OnApply binds the owner, adds a stack up to
 * MaxStacks and restarts the timer; Tick advances the timer and asks the owner's BuffManager to
 * remove the buff once the duration is reached; OnRemove drops stacks to zero and fires
 * OnBuffExpired. A negative duration means the buff never expires by time, and OnDestroy strips
 * any stat modifiers it added to the owner.
 */
using UnityEngine;

public abstract class Buff : MonoBehaviour
{
    public abstract BuffApplicationType ApplicationType { get; }


    protected Actor owner;
    public string BuffKey;
    [Tooltip("Icon shown in the player's HUD buff bar. Leave empty to keep the buff hidden from the HUD.")]
    [SerializeField] private Sprite _hudIcon;
    [Tooltip("Nature of this state. Effects that apply the buff report it, so blockers like SpellShield can filter by it before the buff exists.")]
    [SerializeField] private EffectCategory _category;
    [SerializeField] protected float buffDuration = -1;
    protected float elapsedTime;
    public Delegates.VoidVoidDelegate OnBuffExpired;
    public event Delegates.VoidIntDelegate OnStacksChanged;
    public event Delegates.VoidVoidDelegate OnTimerChanged;
    protected int _stacks;
    protected string _source;
    private Actor _sourceActor;
    public Actor Owner => owner;
    public Actor SourceActor => _sourceActor;
    public int Stacks => _stacks;
    public Sprite HudIcon => _hudIcon;
    public EffectCategory Category => _category;
    public float ElapsedTime => elapsedTime;
    public virtual float TimerDuration => buffDuration;
    /// <summary>
    /// Reports 0 for buffs with no timed duration, otherwise the time left, never below 0.
    /// </summary>
    public float RemainingTime => TimerDuration < 0.0f ? 0.0f : Mathf.Max(TimerDuration - elapsedTime, 0f);
    public virtual int MaxStacks => 1;

    public virtual void Tick(float deltaTime)
    {
        elapsedTime += deltaTime; 

        // Only a non-negative duration expires; -1 keeps the buff until removed elsewhere.
        if(buffDuration>=0 && elapsedTime >= buffDuration)
        {
            owner.BuffManager.RemoveBuff(BuffKey);
        }
    }

    public virtual void OnApply(Actor actor, string source)
    {
        owner = actor;
        _source = source;
        // With MaxStacks 1 a reapplication keeps one stack, so no stack event fires, but the timer
        // still restarts.
        SetStacks(Mathf.Min(_stacks + 1, MaxStacks));
        RestartTimer();
    }

    public virtual void OnRemove(Actor actor)
    {        
        // Dropping to zero fires OnStacksChanged, which listeners such as attached VFX use to
        // clean up.
        SetStacks(0);
        OnBuffExpired?.Invoke();
    }

    public void SetSourceActor(Actor sourceActor)
    {
        _sourceActor = sourceActor;
    }

    protected void SetStacks(int stacks)
    {
        // Unchanged values fire no event.
        if (_stacks == stacks) return;

        _stacks = stacks;
        OnStacksChanged?.Invoke(_stacks);
    }

    protected void RestartTimer()
    {
        elapsedTime = 0f;
        OnTimerChanged?.Invoke();
    }

    public virtual void SetDuration(float newDuration)
    {
        buffDuration = newDuration;
        OnTimerChanged?.Invoke();
    }

    public virtual void DestroyBuff()
    {
        // Deactivating first stops the object at once, since Destroy only takes effect at the end
        // of the frame.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (owner == null) return;
        owner.Stats?.RemoveModifiersFrom(this);
    }
}
