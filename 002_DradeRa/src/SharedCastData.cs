/*
 * Wraps CastData as a Behavior Designer shared variable. A default value prints as "null", and raw
 * CastData converts implicitly.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedCastData : SharedVariable<CastData>
{
    public override string ToString()
    {
        if (!Equals(mValue, default(CastData)))
            return mValue.ToString();
        return "null";
    }
    public static implicit operator SharedCastData(CastData value)
    {
        return new SharedCastData { mValue = value };
    }
}
