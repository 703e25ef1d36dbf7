/*
 * Base component for channelled casts. Initialize stores the casteable and gives it a
 * ChannelingCastInputHandler, and subclasses then react to StartChannel and to each elapsed-time
 * update, whose latest value is kept in _channeledTime.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ChannelBeforeCast : MonoBehaviour
{
    public ChannelData ChannelData;
    protected BaseCasteable _casteable;
    protected float _channeledTime;

    public virtual void Initialize(BaseCasteable casteable)
    {
        _casteable = casteable;
        _casteable.CasteableInputHandler = new ChannelingCastInputHandler();
    }

    public virtual void StartChannel()
    {
    }

    public virtual void UpdateChanneledTime(float channeledTime)
    {
        _channeledTime = channeledTime;
    }
}
