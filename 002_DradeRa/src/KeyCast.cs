/*
 * Ties an action to up to two key binds, and each query is true when either bind reports it.
 * ignoreAdditionalKeys is passed only to IsDown and IsPressed, and smartCast is simply stored
 * here.
 */
using System;

[Serializable]
public struct KeyCast
{
    public KeyAction keyAction;
    public KeyBind firstKeyBind;
    public KeyBind secondKeyBind;
    public bool smartCast;
    public bool ignoreAdditionalKeys;

    public KeyCast(KeyAction keyAction, KeyBind? firstKeyBind = null, KeyBind? secondKeyBind = null, bool smartCast = false, bool ignoreAdditionalKeys = false)
    {
        this.keyAction = keyAction;
        // A missing bind becomes UnboundKey, so both fields always carry three modifier flags.
        this.firstKeyBind = firstKeyBind ?? KeyBind.UnboundKey;
        this.secondKeyBind = secondKeyBind ?? KeyBind.UnboundKey;
        this.smartCast = smartCast;
        this.ignoreAdditionalKeys = ignoreAdditionalKeys;
    }

    public bool IsDown()
    {
        return firstKeyBind.IsDown(ignoreAdditionalKeys) || secondKeyBind.IsDown(ignoreAdditionalKeys);
    }

    public bool IsPressed()
    {
        return firstKeyBind.IsPressed(ignoreAdditionalKeys) || secondKeyBind.IsPressed(ignoreAdditionalKeys);
    }

    public bool IsHeld()
    {
        return firstKeyBind.IsHeld() || secondKeyBind.IsHeld();
    }

    public bool IsUp()
    {
        return firstKeyBind.IsUp() || secondKeyBind.IsUp();
    }
}
