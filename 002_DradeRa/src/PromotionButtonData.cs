/*
 * Holds one promotion button's settings, read from a key/value dictionary through FSConverter with
 * a default per key. Serialize writes them back under the same keys. The Id comes from the
 * constructor and is not stored in the dictionary.
 */
using System.Collections.Generic;

public class PromotionButtonData : IFSSerializable
{
    private string _url;
    
    public string Id { get; private set; }
    public bool Enabled { get; private set; }
    public int Order { get; private set; }
    public string Label { get; private set; }
    public bool LabelIsKey { get; private set; }
    public bool AllCaps { get; private set; }

    public PromotionButtonData(string id, Dictionary<string, object> data)
    {
        Id = id;
        Deserialize(data);
    }

    public string GetURL()
    {
        return _url;
    }

    public string GetLabel()
    {
        // When LabelIsKey, Label is looked up through LocalizationManager; AllCaps then uppercases
        // whichever text results.
        string label = LabelIsKey ? LocalizationManager.instance.GetLocalizedValue(Label) : Label;
        return AllCaps ? label.ToUpper() : label;
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        fs["enabled"] = Enabled;
        fs["order"] = Order;
        fs["label"] = Label;
        fs["labelIsKey"] = LabelIsKey;
        fs["url"] = _url;
        fs["allCaps"] = AllCaps;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        // Missing keys fall back to enabled true, order 0, an empty label and url, and false
        // flags.
        Enabled = FSConverter.ToBool("enabled", data, true);
        Order = FSConverter.ToInt("order", data, 0);
        Label = FSConverter.ToString("label", data, "");
        LabelIsKey = FSConverter.ToBool("labelIsKey", data, false);
        _url = FSConverter.ToString("url", data, "");
        AllCaps = FSConverter.ToBool("allCaps", data, false);
    }
}
