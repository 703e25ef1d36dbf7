using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class TrainingConfigFileSaveData : IFSSerializable {
    /// <summary>
    /// Not stored in files or documents. Every loader sets it from the key or document ID.
    /// </summary>
    [NonSerialized] public TrainingTitle trainingTitle;
    public int level;
    /// <summary>
    /// Defaults to 0 for data serialized before this field existed. Loaders raise it to at
    /// least the level in memory. A 0 cap never caps anything.
    /// </summary>
    [OptionalField] public int highestUnlockedLevel;
    public string playerChampionKey;
    public SerializableDictionary<string, object> args;
    /// <summary>
    /// Tag of the metric state the caps belong to; null when the record carries none. See RelevelClient.
    /// </summary>
    [OptionalField] public string progressionTag;
    /// <summary>One-shot in-app notice of a relevel. Null until the first relevel. See RelevelClient.</summary>
    [OptionalField] public RelevelNotice relevelNotice;
    
    /// <summary>
    /// progressionTag and relevelNotice start null here, and a null champion is saved as an empty
    /// key.
    /// </summary>
    public TrainingConfigFileSaveData(TrainingConfigData trainingConfigData) {
        trainingTitle = trainingConfigData.trainingTitle;
        level = trainingConfigData.level;
        highestUnlockedLevel = trainingConfigData.highestUnlockedLevel;
        playerChampionKey = trainingConfigData.championSO != null ? trainingConfigData.championSO.keyName : "";
        args = new SerializableDictionary<string, object>(trainingConfigData.args);
    }
    
    /// <summary>
    /// args gets a new dictionary, but its values and relevelNotice are shared with the source. A
    /// null args throws.
    /// </summary>
    public TrainingConfigFileSaveData(TrainingConfigFileSaveData trainingConfigFileSaveData) {
        trainingTitle = trainingConfigFileSaveData.trainingTitle;
        level = trainingConfigFileSaveData.level;
        highestUnlockedLevel = trainingConfigFileSaveData.highestUnlockedLevel;
        playerChampionKey = trainingConfigFileSaveData.playerChampionKey;
        args = new SerializableDictionary<string, object>(trainingConfigFileSaveData.args);
        progressionTag = trainingConfigFileSaveData.progressionTag;
        relevelNotice = trainingConfigFileSaveData.relevelNotice;
    }
    
    public TrainingConfigFileSaveData(Dictionary<string, object> fs) {
        Deserialize(fs);
    }

    public void Serialize(Dictionary<string, object> fs) {
        // fs must not already hold these keys, since Add throws on duplicates.
        fs.Add("level", level);
        fs.Add("highestUnlockedLevel", highestUnlockedLevel);
        fs.Add("playerChampionKey", playerChampionKey);
        fs.Add("args", args);
        // Optional fields are omitted when empty.
        if (!string.IsNullOrEmpty(progressionTag)) {
            fs.Add("progressionTag", progressionTag);
        }
        if (relevelNotice != null) {
            fs.Add("relevelNotice", relevelNotice.ToFirestore());
        }
    }
    
    public void Deserialize(Dictionary<string, object> fs) {
        level = FSConverter.ToInt("level", fs, 0);
        // A doc without a cap reads a cap equal to level, e.g. level 7 gives cap 7.
        highestUnlockedLevel = FSConverter.ToInt("highestUnlockedLevel", fs, level, false); // optional: pre-cap docs
        playerChampionKey = FSConverter.ToString("playerChampionKey", fs, "");
        args = new SerializableDictionary<string, object>(FSConverter.ToDictionary("args", fs));
        // A non-string tag reads as null.
        progressionTag = fs.TryGetValue("progressionTag", out var tag) ? tag as string : null;
        // Only a map is read as a notice; any other shape gives null.
        relevelNotice = fs.TryGetValue("relevelNotice", out var notice)
            && notice is Dictionary<string, object> noticeFs
                ? RelevelNotice.FromFirestore(noticeFs)
                : null;
    }
}

[Serializable]
public class RelevelNotice {
    public int fromLevel;
    public int toLevel;
    /// <summary>The tag this relevel produced.</summary>
    public string tag;

    /// <summary>
    /// A null tag is written as "" and reads back as "", not null.
    /// </summary>
    public Dictionary<string, object> ToFirestore() => new() {
        { "fromLevel", fromLevel },
        { "toLevel", toLevel },
        { "tag", tag ?? "" }
    };

    public static RelevelNotice FromFirestore(Dictionary<string, object> fs) => new() {
        fromLevel = FSConverter.ToInt("fromLevel", fs, 0),
        toLevel = FSConverter.ToInt("toLevel", fs, 0),
        tag = FSConverter.ToString("tag", fs, "")
    };
}
