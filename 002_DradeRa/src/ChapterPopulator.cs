using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI component holding the chapter item prefab and the container for chapter items.
/// </summary>
public class ChapterPopulator : MonoBehaviour
{
    /// <summary>
    /// Prefab used to instantiate chapter items.
    /// </summary>
    [SerializeField] private GameObject _itemPrefab;

    /// <summary>
    /// Container transform where chapter items will be instantiated.
    /// </summary>
    [SerializeField] private Transform _container;

    /// <summary>
    /// Populate hook for the specified guide. Has no effect.
    /// </summary>
    /// <param name="guideId">The ID of the guide.</param>
    public void Populate(string guideId)
    {
    }

    /// <summary>
    /// Clear hook for the container. Has no effect.
    /// </summary>
    public void Clear()
    {
    }
}
