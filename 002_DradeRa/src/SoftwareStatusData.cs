/*
 * Holds a maintenance flag, a version string, an update URL and nested update data, and converts
 * them to and from a string-keyed dictionary. Serialize writes the same four keys that Deserialize
 * reads, with the update data stored as its own nested dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoftwareStatusData : IFSSerializable
{
    [SerializeField] bool _inMaintenance;
    [SerializeField] string _version = "0.0.0";
    [SerializeField] string _updateUrl = "";
    [SerializeField] SoftwareUpdateData _updateData;

    public bool InMaintenance => _inMaintenance;
    public string Version => _version;
    public string UpdateUrl => _updateUrl;
    public SoftwareUpdateData UpdateData => _updateData;

    public SoftwareStatusData() { }
    public SoftwareStatusData(Dictionary<string, object> statusDictionary)
    {
        Deserialize(statusDictionary);
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        // Dictionary.Add throws if a key is already present, so the target dictionary must not
        // already contain any of these keys.
        fs.Add("maintenance", _inMaintenance);
        fs.Add("version", _version);
        fs.Add("updateUrl", _updateUrl);
        Dictionary<string, object> updDict = new Dictionary<string, object>();
        _updateData.Serialize(updDict);
        fs.Add("updateData", updDict);
    }

    public void Deserialize(Dictionary<string, object> statusDictionary)
    {
        _inMaintenance = FSConverter.ToBool("maintenance", statusDictionary);
        _version = FSConverter.ToString("version", statusDictionary);
        _updateUrl = FSConverter.ToString("updateUrl", statusDictionary);
        // The update data is rebuilt from its own nested dictionary, the same shape Serialize
        // produces.
        _updateData = new SoftwareUpdateData(FSConverter.ToDictionary("updateData", statusDictionary));
    }
}
