/*
 * The attribute's presence alone hides a member from the training console.
 */
using System;

[AttributeUsage(AttributeTargets.All)]
public class HideOnConsoleAttribute : Attribute
{
    public bool ShowOnConsole = true;

    public HideOnConsoleAttribute()
    {
        ShowOnConsole = false;
    }
}
