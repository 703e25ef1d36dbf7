/*
 * Groups a KeyAction, a character string, a Color and a KeyRainActionGroup.
 */
using UnityEngine;

public struct SphereInfo
{
    public KeyAction keyAction;
    public string character;
    public Color color;
    public KeyRainActionGroup group;
}
