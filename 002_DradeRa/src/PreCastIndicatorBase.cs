/*
 * Defines the contract for pre-cast aiming indicators, the width and range they are sized by, and
 * a base component that keeps the casteable and an indicating flag that subclasses check in Update
 * before aiming.
 */
using System;
using UnityEngine;

public interface IAbilityIndicator
{
    public void SetSize(IndicatorSize size);
    public void Indicate();
    public void Cancel();
}

[Serializable]
public struct IndicatorSize
{
    public float width;
    public float range;

    /// <summary>
    /// Both parameters default to 1 here, but default(IndicatorSize) leaves both at 0.
    /// </summary>
    public IndicatorSize(float width = 1.0f, float range = 1.0f)
    {
        this.width = width;
        this.range = range;
    }
}

public abstract class PreCastIndicatorBase : MonoBehaviour, IAbilityIndicator, ICasteableComponent
{
    protected BaseCasteable _casteable;
    protected bool _indicating;

    public abstract void SetSize(IndicatorSize size);

    protected virtual void Awake()
    {
        // Starts every indicator hidden; subclasses fetch their renderer before calling base.Awake
        // because their Cancel overrides use it.
        Cancel();
    }

    public virtual void SetCasteable(BaseCasteable casteable)
    {
        _casteable = casteable;
    }

    public virtual void Indicate()
    {
        _indicating = true;
    }

    public virtual void Cancel()
    {
        _indicating = false;
    }
}
