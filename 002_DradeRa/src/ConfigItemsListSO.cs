/*
 * Asset that maps configuration keys to item prefabs and tile sizes. Both lookups walk the list
 * and take the first entry whose key matches exactly. A missing key gives a null prefab with a
 * logged error, or TileSize.Full for the tile size.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Configuration Items List", menuName = "ScriptableObjects/Trainings/Configuration", order = 0)]
public class ConfigItemsListSO : ScriptableObject
{
    [SerializeField] 
    private List<ConfigurationItems> _configurationItemsList = new List<ConfigurationItems>();

    public BaseConfigurationItem GetConfigurationItem(string configurationKey)
    {
        foreach (var configurationItem in _configurationItemsList)
        {
            if (configurationItem.ConfigurationKey == configurationKey)
            {
                Debug.Log($">>>ConfigItemList: Found configuration prefab for key: {configurationKey}");
                return configurationItem.ConfigurationItemPrefab;
            }
        }
        
        Debug.LogError($">>>ConfigItemList: Couldn't find configuration prefab for key: {configurationKey}");
        return null;
    }

    /// <summary>
    /// Because of the Full fallback, an unlisted key takes a whole row in SmartConfigZoneTiler.
    /// </summary>
    public TileSize GetTileSize(string configurationKey)
    {
        foreach (var configurationItem in _configurationItemsList)
        {
            if (configurationItem.ConfigurationKey == configurationKey) return configurationItem.TileSize;
        }
        return TileSize.Full;
    }
}
