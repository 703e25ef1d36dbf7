/*
 * Caches Unity Resources assets by name. A ResourcesDataSO, loaded once on first use, maps each
 * name to a Resources path; each asset is loaded on its first request and reused afterward.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ResourcesFactory
{
    private static Dictionary<string, string>          _pathsDictionary;   
    private static Dictionary<string, Object> _objectsDictionary;   
    // -------------------------------------------------------------
    public static void LoadResourcesFactory()
    {
        // A second call keeps the existing caches.
        if (_objectsDictionary != null && _pathsDictionary != null) return;
        
        _objectsDictionary = new();
        _pathsDictionary = Resources.Load<ResourcesDataSO>("ResourcesDataSO").BuildDictionary();
    }
    
    // --------------------------------------------------------------
    public static T Get<T>(string objectName) where T : class
    {
        if (_objectsDictionary == null || _pathsDictionary == null)
        {
            LoadResourcesFactory();
        }

        if (!_objectsDictionary.ContainsKey(objectName))
        {
            LoadObject(objectName);
        }

        // A stored object of another type comes back as null through the as cast.
        return _objectsDictionary[objectName] as T;
    }
    // --------------------------------------------------------------
    private static void LoadObject(string objectName)
    {
        // A name missing from the path map throws here; a path that fails to load is cached as
        // null.
        _objectsDictionary[objectName] = Resources.Load(_pathsDictionary[objectName]);
    }
}
