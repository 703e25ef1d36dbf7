/*
 * Loads a buff configuration asset from Resources on the first prefab lookup and builds its key
 * index once. Every later call serves buff prefabs by key from that cached asset.
 */
using UnityEngine;

public static class BuffFactory
{
    private static BuffFactoryConfiguration _factoryConfiguration;
    private static bool _initialized;

    public static Buff GetBuffPrefab(string buffKey)
    {
        if (!_initialized)
            Initialize();

        return _factoryConfiguration.GetBuffPrefabByBuffKey(buffKey);
    }

    private static void Initialize()
    {
        _factoryConfiguration = Resources.Load<BuffFactoryConfiguration>("BuffsFactory/BuffsFactoryConfiguration");
        _factoryConfiguration.Initialize();
        _initialized = true;
    }
}
