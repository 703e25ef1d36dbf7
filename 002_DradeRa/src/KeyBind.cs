/*
 * A key binding made of one main KeyCode plus Alt, Control and Shift flags, checked against Unity
 * Input and the modifier state in InputManager. IsDown and IsPressed require the held modifiers to
 * match the flags exactly unless told to ignore them. IsHeld only requires the flagged modifiers,
 * and IsUp ignores modifiers entirely.
 */
using System;
using UnityEngine;

[Serializable]
public struct KeyBind : IEquatable<KeyBind>
{
    public KeyCode mainKey;
    public bool[] additionalKeys; // 0 == Alt, 1 == Control, 2 == Shift

    public static KeyBind UnboundKey => new KeyBind(KeyCode.None, new bool[3]);

    public KeyBind(KeyCode mainKey)
    {
        this.mainKey = mainKey;
        // Three false flags: the key alone, with no modifier.
        this.additionalKeys = new bool[3];
    }

    public KeyBind(KeyCode mainKey, bool[] additionalKeys)
    {
        this.mainKey = mainKey;
        // Keeps the caller's array itself, so later changes to that array change this bind.
        this.additionalKeys = additionalKeys;
    }

    public bool IsDown(bool ignoreAdditionalKeys)
    {
        if (!Input.GetKeyDown(mainKey))
        {
            return false;
        }

        if (ignoreAdditionalKeys)
        {
            return true;
        }

        // Exact match over the modifier array in InputManager, so additionalKeys must be at least
        // that long. For example, a Ctrl+Q bind fails if Shift is also held.
        for (int i = 0; i < InputManager.additionalKeysPressed.Length; i++)
        {
            if (InputManager.additionalKeysPressed[i] != additionalKeys[i])
            {
                return false;
            }
        }

        return true;
    }

    public bool IsPressed(bool ignoreAdditionalKeys)
    {
        if (!Input.GetKey(mainKey))
        {
            return false;
        }

        if (ignoreAdditionalKeys)
        {
            return true;
        }

        for (int i = 0; i < InputManager.additionalKeysPressed.Length; i++)
        {
            if (InputManager.additionalKeysPressed[i] != additionalKeys[i])
            {
                return false;
            }
        }

        return true;
    }

    public bool IsHeld()
    {
        if (!Input.GetKey(mainKey))
        {
            return false;
        }

        for (int i = 0; i < InputManager.additionalKeysPressed.Length; i++)
        {
            // Extra modifiers are allowed: a Ctrl+Q bind still counts as held with both Ctrl and
            // Shift down.
            if (additionalKeys[i] && !InputManager.additionalKeysPressed[i])
            {
                return false;
            }
        }

        return true;
    }

    public bool IsUp()
    {
        return Input.GetKeyUp(mainKey);
    }

    public override bool Equals(object obj)
    {
        if (obj is KeyBind)
        {
            var kb = (KeyBind)obj;
            return Equals(kb);
        }

        return false;
    }

    public bool Equals(KeyBind other)
    {
        // object.Equals on the arrays matches only the same array instance, whereas the ==
        // operator below compares them element by element.
        return mainKey == other.mainKey &&
               Equals(additionalKeys, other.additionalKeys);
    }

    public override int GetHashCode()
    {
        // Hashes the array reference, which is consistent with Equals.
        return HashCode.Combine(mainKey, additionalKeys);
    }

    public static bool operator ==(KeyBind a, KeyBind b)
    {
        if (a.mainKey != b.mainKey)
        {
            return false;
        }

        // Walks the length of a's array, so b's array must be at least as long.
        for (int i = 0; i < a.additionalKeys.Length; i++)
        {
            if (a.additionalKeys[i] != b.additionalKeys[i])
            {
                return false;
            }
        }

        return true;
    }

    public static bool operator !=(KeyBind a, KeyBind b)
    {
        return !(a == b);
    }
}
