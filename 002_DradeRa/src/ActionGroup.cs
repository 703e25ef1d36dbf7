using System;
using System.Collections.Generic;

/// <summary>
/// Action groups of keys. Used by ActorController to check the inputs.
/// </summary>
[Serializable]
public struct ActionGroup
{
    /// <summary>
    /// Groups the keys below under one ActionGroupID.
    /// </summary>
    public ActionGroupID groupId;

    public List<KeyAction> keys;

    public ActionGroup(ActionGroupID groupId, List<KeyAction> keys)
    {
        this.groupId = groupId;
        this.keys = keys;
    }
}
