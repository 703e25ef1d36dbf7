/*
 * Names groups of input keys; _MAX sits last, so its value, 9, equals the group count.
 */
using UnityEngine;

public enum ActionGroupID
{
    Mouse,
    Abilities,
    Items,
    Trinket,
    Movement,
    Spells,
    Camera,

    Menus,

    Others,

    _MAX
}
