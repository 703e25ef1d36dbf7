/*
 * Loads a ContentCreatorsDataListSO asset from Resources on the first query and answers lookups
 * against it: the list of creator names, and one sprite per creator and key. ContentCreatorData
 * pairs a creator name with its sprite set asset.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ContentCreatorData
{
    public string ContentCreatorName;
    public ContentCreatorSpritesSO spriteList;
}

public static class ContentCreatorsDataManager
{
    private static ContentCreatorsDataListSO _contentCreatorsDataList;
    private static bool _initialized;

    #region INITIALIZATIONS
    private static void Initialize()
    {
        _contentCreatorsDataList = Resources.Load<ContentCreatorsDataListSO>("ContentCreators/ContentCreatorFactory");

        if (_contentCreatorsDataList == null)
        {
            Debug.LogError(">>>Couldn't initialize correctly ContentCreatorsDataManager.");
        }

        // This is set even when the load failed, so Resources.Load is attempted only once per run.
        _initialized = true;
    }
    #endregion
    
    public static List<string> GetContentCreatorList()
    {
        if (!_initialized)
        {
            Initialize();
        }
        return _contentCreatorsDataList.GetContentCreatorsList();
    }
    
    public static Sprite GetContentCreatorSprite(string contentCreator, string spriteKey)
    {
        if (!_initialized)
        {
            Initialize();
        }
        ContentCreatorData data = _contentCreatorsDataList.GetContentCreatorData(contentCreator);
        if (data == null)
        {
            Debug.LogError(">>>Content Creator: " + contentCreator + " not found. Not setting sprite");
            return null;
        }
        // Find returns the first element whose key matches, so with duplicate keys the earlier
        // entry wins. It returns null when no key matches, and then an error is logged.
        var _spriteElement = data.spriteList.SpriteElements.Find(x => x.key == spriteKey);
        if (_spriteElement==null)
        {
            Debug.LogError(">>>Sprite Key: " + spriteKey + " does not exist.");
            return null;
        }
        return _spriteElement.sprite;
    }
}
