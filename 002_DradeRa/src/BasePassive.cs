/*
 * Initialize stores the owning actor, hooks revive notifications when the owner is a
 * ChampionController, then calls the subclass's Subscribe; OnDestroy undoes both, so subclasses
 * pair their event hooks in Subscribe and Unsubscribe.
 */
using UnityEngine;

public abstract class BasePassive : MonoBehaviour
{
    [SerializeField] protected PassiveDataSO _passiveData;
    protected Actor _owner;

    public PassiveDataSO PassiveData => _passiveData;
    public Actor Owner => _owner;

    public void Initialize(Actor owner)
    {
        _owner = owner;

        if (_owner is ChampionController cc)
        {
            cc.OnChampionRevive += OnOwnerRevive;
        }
        Subscribe();
    }

    protected virtual void OnOwnerRevive() { }

    protected abstract void Subscribe();

    protected abstract void Unsubscribe();

    protected virtual void OnDestroy()
    {
        // A passive that was never initialized has no owner and nothing to unhook.
        if (_owner == null)
        {
            return;
        }

        if (_owner is ChampionController cc)
        {
            cc.OnChampionRevive -= OnOwnerRevive;
        }
        Unsubscribe();
    }
}
