/*
 * Asset holding name and path pairs for Resources folders, which can be cleared or turned into a
 * name-to-path dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ResourcesDataSO", menuName = "ScriptableObjects/Resources Data", order = 10)]
public class ResourcesDataSO : ScriptableObject
{
    [SerializeField] public List<ResourcesFolderStructData> ResourcesFolderDataList;

    public void ClearData()
    {
        ResourcesFolderDataList = new List<ResourcesFolderStructData>();
    }

    public Dictionary<string, string> BuildDictionary()
    {
        var dictionary = new Dictionary<string, string>();
        
        for (int i = 0; i < ResourcesFolderDataList.Count; i++)
        {
            // Dictionary.Add throws on a repeated or null name, so each names value must be unique
            // and set.
            dictionary.Add(ResourcesFolderDataList[i].names, ResourcesFolderDataList[i].paths);
        }

        return dictionary;
    }
}
