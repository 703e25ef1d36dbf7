/*
 * Ways a settings panel can open or close: save, cancel, escape key or click.
 */
using Newtonsoft.Json.Serialization;
using UnityEngine;

public enum OpenAndCloseSettingsMethod
{
    save,
    cancel,
    escape,
    click,
}
