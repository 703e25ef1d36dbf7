/*
 * Builds display text for key bindings. An action's KeyCast is looked up in InputManager, the
 * first bound KeyBind is used, or else the second, and its active modifier keys and main key are
 * joined into labels separated by " + ". Labels come from a per-KeyCode table that can emit sprite
 * tags for rich text or plain names, and two symbols depend on the current language. Actions with
 * neither binding become "N/A" followed by a readable action name.
 */
using UnityEngine;
using System.Linq;

public static class KeyMapHelperUI
{
    /// <summary>
    /// nextLineIfUnassigned only matters when both bindings are unbound; it puts the name on a new
    /// line instead of in parentheses.
    /// </summary>
    public static string GetKeyAvailableActionUI(KeyAction keyAction, bool nextLineIfUnassigned = true, bool useSprites = true)
    {
        string txt = "";

        KeyCast keyCast = InputManager.GetKeyCastByAction(keyAction);

        if (keyCast.firstKeyBind != KeyBind.UnboundKey)
        {
            txt = GetKeyActionUI(keyAction, (int)KeyBindIndex.First, useSprites);
        }
        else if (keyCast.secondKeyBind != KeyBind.UnboundKey)
        {
            txt = GetKeyActionUI(keyAction, (int)KeyBindIndex.Second, useSprites);
        }
        else
        {
            string name = InputManager.GetKeybindName(keyAction);
            // When the bind name is just the enum name, it is made readable: a name such as
            // evtMoveUp2 loses every "evt", gets a space before each capital or digit (" Move Up
            // 2") and is trimmed to "Move Up 2".
            if (name == keyAction.ToString())
            {
                name = name.Replace("evt", "");
                name = string.Concat(name.Select(x => char.IsUpper(x) || char.IsNumber(x) ? " " + x.ToString() : x.ToString())).TrimStart(' ');
            }

            txt = "N/A";
            // With the name "Move Up 2" this gives "N/A\nMove Up 2", or "N/A (Move Up 2)" when
            // nextLineIfUnassigned is false.
            txt += nextLineIfUnassigned ? "\n" + name : " (" + name + ")";
        }

        return txt;
    }


    /// <summary>
    /// Index 0 selects the first binding and any other value selects the second. Active modifiers
    /// are added in additionalKeys index order before the main key, each appended through
    /// GetKeyCodeUI.
    /// </summary>
    public static string GetKeyActionUI(KeyAction keyAction, int index, bool useSprites = true)
    {
        KeyCast keyCast = InputManager.GetKeyCastByAction(keyAction);

        KeyBind keyBind = index == 0 ? keyCast.firstKeyBind : keyCast.secondKeyBind;

        KeyCode mainKeyCode = keyBind.mainKey;

        string txt = "";

        for (int i = 0; i < keyBind.additionalKeys.Length; i++)
        {
            if (!keyBind.additionalKeys[i]) continue; // Skip inactive keys

            // Skip adding if this additional key IS the main key
            if (i == (int)AdditionalModifier.CTRL && (mainKeyCode == KeyCode.LeftControl || mainKeyCode == KeyCode.RightControl)) continue;
            if (i == (int)AdditionalModifier.ALT && (mainKeyCode == KeyCode.LeftAlt || mainKeyCode == KeyCode.RightAlt)) continue;
            if (i == (int)AdditionalModifier.SHIFT && (mainKeyCode == KeyCode.LeftShift || mainKeyCode == KeyCode.RightShift)) continue;

            // Each modifier is shown as its left-hand key; an index that matches none of the three
            // cases stays KeyCode.None, whose label is empty.
            KeyCode code = KeyCode.None;
            switch ((AdditionalModifier)i)
            {
                case AdditionalModifier.SHIFT:
                    code = KeyCode.LeftShift;
                    break;
                case AdditionalModifier.ALT:
                    code = KeyCode.LeftAlt;
                    break;
                case AdditionalModifier.CTRL:
                    code = KeyCode.LeftControl;
                    break;
            }

            txt = GetKeyCodeUI(code, txt, useSprites);
        }

        // Main key always comes last: with only Ctrl active, main key Q and sprites on, the text
        // is "Ctrl", then "Ctrl + Q".
        txt = GetKeyCodeUI(mainKeyCode, txt, useSprites);

        return txt;
    }

    /// <summary>
    /// Appends keyCode's label to txt, adding " + " only when txt is already non-empty; strings are
    /// immutable, so callers must use the returned value.
    /// </summary>
    public static string GetKeyCodeUI(KeyCode keyCode, string txt, bool useSprites = true)
    {
        string newTxt = "";

        // Read once per call; only BackQuote and Equals change their label, and only for the "es"
        // suffix.
        string langCode = LocalizationManager.instance.GetCurrentLanguageLocalizationSufix();

        switch (keyCode)
        {
            case KeyCode.None:
                newTxt += "";
                break;
            case KeyCode.Escape:
                newTxt += "Esc";
                break;
            case KeyCode.Less:
                newTxt += "<";
                break;
            case KeyCode.Greater:
                newTxt += ">";
                break;
            case KeyCode.Space:
                // With useSprites the label is a rich-text sprite tag; without it, a plain name is
                // used.
                newTxt = useSprites ? "<sprite=6>" : "Space";
                break;
            case KeyCode.Tab:
                newTxt += "Tab";
                break;
            case KeyCode.BackQuote:
                if (langCode == "es") newTxt += "Ñ";
                else newTxt += ";";
                break;
            case KeyCode.Comma:
                newTxt += ",";
                break;
            case KeyCode.Equals:
                if (langCode == "es") newTxt += "+";
                else newTxt += "=";
                break;
            case KeyCode.Quote:
                newTxt += "´";
                break;
            case KeyCode.Semicolon:
                newTxt += "[";
                break;
            // Left and right Alt, Ctrl and Shift share one label with sprites on, and are told
            // apart as L or R variants only with sprites off.
            case KeyCode.LeftAlt:
                newTxt += useSprites ? "Alt" : "LAlt";
                break;
            case KeyCode.RightAlt:
                newTxt += useSprites ? "Alt" : "RAlt";
                break;
            case KeyCode.Backslash:
                newTxt = useSprites ? "<sprite=2>" : "\\";
                break;
            case KeyCode.CapsLock:
                newTxt = useSprites ? "<sprite=10>" : "CapsLk";
                break;
            case KeyCode.LeftShift:
                newTxt = useSprites ? "<sprite=3>" : "LShift";
                break;
            case KeyCode.RightShift:
                newTxt = useSprites ? "<sprite=3>" : "RShift";
                break;
            case KeyCode.LeftControl:
                newTxt = useSprites ? "Ctrl" : "LCtrl";
                break;
            case KeyCode.RightControl:
                newTxt = useSprites ? "Ctrl" : "RCtrl";
                break;
            case KeyCode.Return:
                newTxt = useSprites ? "<sprite=9>" : "Enter";
                break;
            case KeyCode.Mouse0:
                newTxt = useSprites ? "<sprite=0>" : "LMB";
                break;
            case KeyCode.Mouse1:
                newTxt = useSprites ? "<sprite=1>" : "MB2";
                break;
            case KeyCode.Mouse2:
                newTxt = useSprites ? "<sprite=8>" : "MMB";
                break;
            case KeyCode.Mouse3:
                newTxt = useSprites ? "<sprite=13>" : "M3";
                break;
            case KeyCode.Mouse4:
                newTxt = useSprites ? "<sprite=12>" : "M4";
                break;
            case KeyCode.UpArrow:
                newTxt = "Up";
                break;
            case KeyCode.DownArrow:
                newTxt = "Down";
                break;
            case KeyCode.LeftArrow:
                newTxt = "Left";
                break;
            case KeyCode.RightArrow:
                newTxt = "Right";
                break;
            case KeyCode.Alpha0:
            case KeyCode.Alpha1:
            case KeyCode.Alpha2:
            case KeyCode.Alpha3:
            case KeyCode.Alpha4:
            case KeyCode.Alpha5:
            case KeyCode.Alpha6:
            case KeyCode.Alpha7:
            case KeyCode.Alpha8:
            case KeyCode.Alpha9:
                // Digit keys drop the "Alpha" prefix, so Alpha5 is labelled "5".
                newTxt += keyCode.ToString().Replace("Alpha", "");
                break;
            case KeyCode.A:
            case KeyCode.B:
            case KeyCode.C:
            case KeyCode.D:
            case KeyCode.E:
            case KeyCode.F:
            case KeyCode.G:
            case KeyCode.H:
            case KeyCode.I:
            case KeyCode.J:
            case KeyCode.K:
            case KeyCode.L:
            case KeyCode.M:
            case KeyCode.N:
            case KeyCode.O:
            case KeyCode.P:
            case KeyCode.Q:
            case KeyCode.R:
            case KeyCode.S:
            case KeyCode.T:
            case KeyCode.U:
            case KeyCode.V:
            case KeyCode.W:
            case KeyCode.X:
            case KeyCode.Y:
            case KeyCode.Z:
            // Letters and F1 to F9 use their enum names unchanged.
            case KeyCode.F1:
            case KeyCode.F2:
            case KeyCode.F3:
            case KeyCode.F4:
            case KeyCode.F5:
            case KeyCode.F6:
            case KeyCode.F7:
            case KeyCode.F8:
            case KeyCode.F9:
                newTxt += keyCode.ToString();
                break;
            // Unlisted keys still show their enum name but also log an error on every call; adding
            // a case above stops the log for that key.
            default:
                newTxt += keyCode.ToString();
                Debug.LogError($">>> GetKeyCodeUI: KeyCode {keyCode} not found.");
                break;
        }

        if (txt != "") txt += " + ";
        txt += newTxt;

        return txt;
    }
}
