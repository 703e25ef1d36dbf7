/*
 * A serializable entry that ties a configuration key to an item prefab and its tile size.
 */
using System;
using UnityEngine;

[Serializable]
public struct ConfigurationItems
{
    public string ConfigurationKey;
    public BaseConfigurationItem ConfigurationItemPrefab;
    public TileSize TileSize;
}
