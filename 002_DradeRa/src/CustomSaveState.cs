using System.Collections.Generic;
using DradeRa;
using DradeRa.Runtime;
using UnityEngine;

/// <summary>
/// A player-authored snapshot of a training scene's modifier values. Overrides are stored as a JSON
/// string (<see cref="overridesJson"/>) so the stored schema doesn't change with new value types.
/// </summary>
[System.Serializable]
public class CustomSaveState : IFSSerializable
{
    public string id;
    /// <summary>Key of the training section the save state was recorded in.</summary>
    public string trainingKey;
    public string name;
    public string overridesJson;
    public string configJson;
    public TaskModes taskMode;
    /// <summary>Author's username, attached when published to the community collection.</summary>
    public string authorName;
    public long createdAt;
    public long updatedAt;

    /// <summary>
    /// Never returns null: a missing or unreadable overrides JSON yields an empty list.
    /// </summary>
    public List<ValueOverride> GetOverrides(RuntimeAssetCatalog catalog = null)
    {
        return DradeRaJsonSerializer.DeserializeOverrides(overridesJson, catalog) ?? new List<ValueOverride>();
    }

    public void SetOverrides(List<ValueOverride> overrides, RuntimeAssetCatalog catalog = null)
    {
        overridesJson = DradeRaJsonSerializer.SerializeOverrides(overrides ?? new List<ValueOverride>(), catalog);
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        fs["id"] = id;
        fs["trainingKey"] = trainingKey;
        fs["name"] = name;
        fs["overridesJson"] = overridesJson;
        fs["configJson"] = configJson;
        // The task mode is stored by name, so reordering the enum keeps stored data readable.
        // Unknown or missing names read back as TRAINING.
        fs["taskMode"] = taskMode.ToString();
        fs["authorName"] = authorName;
        fs["createdAt"] = createdAt;
        fs["updatedAt"] = updatedAt;
    }

    /// <summary>
    /// Keys must match those written by Serialize; a renamed key reads back as its default.
    /// </summary>
    public void Deserialize(Dictionary<string, object> fs)
    {
        id = FSConverter.ToString("id", fs);
        trainingKey = FSConverter.ToString("trainingKey", fs);
        name = FSConverter.ToString("name", fs);
        overridesJson = FSConverter.ToString("overridesJson", fs);
        configJson = FSConverter.ToString("configJson", fs);
        taskMode = FSConverter.ToEnum<TaskModes>("taskMode", fs, TaskModes.TRAINING);
        authorName = FSConverter.ToString("authorName", fs);
        createdAt = FSConverter.ToLong("createdAt", fs);
        updatedAt = FSConverter.ToLong("updatedAt", fs);
    }
}
