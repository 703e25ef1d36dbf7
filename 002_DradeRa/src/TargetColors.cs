/*
 * Serializable color set: a color type plus minion background and image colors.
 */
using System;
using UnityEngine;

[Serializable]
public struct TargetColors
{
    public ColorType _colorType;
    public Color MinionBackgroundColor;
    public Color MinionImageColor;
}
