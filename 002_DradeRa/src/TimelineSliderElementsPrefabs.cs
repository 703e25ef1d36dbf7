/*
 * Holds the three prefabs a TimelineSlider clones for completed, current and future steps.
 */
using UnityEngine;

[System.Serializable]
public class TimelineSliderElementsPrefabs
{
    [SerializeField] private GameObject _completedElementsPrefab;
    [SerializeField] private GameObject _handleElementPrefab;
    [SerializeField] private GameObject _futureElementsPrefab;

    /// <summary>
    /// TimelineSlider reads a TimelineSliderElement from each clone, so each prefab needs one on
    /// its root.
    /// </summary>
    public GameObject CompletedElementsPrefab => _completedElementsPrefab;

    public GameObject HandleElementPrefab => _handleElementPrefab;

    public GameObject FutureElementsPrefab => _futureElementsPrefab;
}
