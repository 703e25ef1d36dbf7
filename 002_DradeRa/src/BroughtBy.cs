using System.Collections.Generic;

/// <summary>
/// Who referred the player: the affiliate and where the referral came from.
/// </summary>
public class BroughtBy : IFSSerializable
{
    public string affiliateId = "";
    public string source = "";

    public bool IsValid => !string.IsNullOrEmpty(affiliateId);

    public void Serialize(Dictionary<string, object> fs)
    {
        fs["affiliateId"] = affiliateId;
        fs["source"] = source;
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        affiliateId = FSConverter.ToString("affiliateId", fs, "", false);
        source = FSConverter.ToString("source", fs, "", false);
    }
}
