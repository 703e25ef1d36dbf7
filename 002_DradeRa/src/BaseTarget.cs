/*
 * Holds the lifetime, solver and type shared by timed targets. Removal unregisters the target from
 * the solver's list before destroying its GameObject.
 */
using UnityEngine;

public abstract class BaseTarget : MonoBehaviour
{
    public GameObject iGameObject => gameObject;

    protected float _lifetime;
    protected ITargetSolver _targetSolver;
    protected ETargetTypes _targetType;

    protected abstract void Update();

    public virtual void Remove()
    {
        _targetSolver.RemoveTargetFromList(this);
        ToDestroy();
    }

    /// <summary>
    /// Destroys without touching the solver list, so code that is looping over that list can call
    /// it.
    /// </summary>
    public virtual void ToDestroy()
    {
        Destroy(iGameObject);
    }
}
