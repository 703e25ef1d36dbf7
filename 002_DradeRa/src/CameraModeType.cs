/*
 * Camera mode choices Locked, Free and Dynamic; Locked is 0 and the default.
 */
using UnityEngine;
public enum CameraModeType
{
    Locked,
    Free,
    Dynamic
}
