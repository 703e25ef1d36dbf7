/*
 * Effect categories; None is 0, so an unset field reads as None.
 */
using UnityEngine;

public enum EffectCategory
{
    None,
    Damage,
    CC,
    Buff,
    Debuff
}
