/*
 * Gold given on success and on mistake, stored inside a nested "goldData" dictionary so its keys
 * stay apart from the owner's flat keys.
 */
using System.Collections.Generic;

public class GoldFeedbackDefinition : IFSSerializable
{
    public int goldOnSuccess;
    public int goldOnMistake;


    public void Serialize(Dictionary<string, object> fs)
    {
        var goldData = new Dictionary<string, object>();
        goldData.Add("goldOnSuccess", goldOnSuccess);
        goldData.Add("goldOnMistake", goldOnMistake);

        fs.Add("goldData", goldData);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // Reads the nested dictionary first; both values are then looked up inside it, not in the
        // outer one.
        var goldData = FSConverter.ToDictionary("goldData", fs);
        goldOnSuccess = FSConverter.ToInt("goldOnSuccess", goldData);
        goldOnMistake = FSConverter.ToInt("goldOnMistake", goldData);
    }
}
