/*
 * Asset listing content creator data entries plus a fallback entry, offering the creators' names
 * and lookup of an entry by name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/ContentCreators/Data", fileName = "ContentCreatorsDataList", order = -1)]
public class ContentCreatorsDataListSO : ScriptableObject
{
    [SerializeField] private ContentCreatorData _defaultContentCreatorData;
    [SerializeField] private List<ContentCreatorData> ContentCreatorsData;

    public List<string> GetContentCreatorsList()
    {
        return ContentCreatorsData.Select(contentCreatorData => contentCreatorData.ContentCreatorName).ToList();
    }
    
    public ContentCreatorData GetContentCreatorData(string contentCreator)
    {
        
        // Find returns the first entry with an exact, case-sensitive name match, so later entries
        // with the same name are never reached.
        var result = ContentCreatorsData.Find(x => x.ContentCreatorName == contentCreator);

        // A miss logs a warning and returns the default entry, which is null if none is assigned
        // in the inspector.
        if(result == null)
        {
            Debug.LogWarning(">>>ContentCreatorsData: Couldn't find ContentCreator Data: " + contentCreator + ". Trying to set default.");
            result = GetDefaultContentCreatorData();
        }

        return result;
    }

    private ContentCreatorData GetDefaultContentCreatorData()
    {
        return _defaultContentCreatorData;
    }
}
