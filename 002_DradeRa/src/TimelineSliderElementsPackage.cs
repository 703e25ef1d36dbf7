/*
 * Asset holding the freemium and premium prefab sets for TimelineSlider.
 */
using UnityEngine;

/// <summary>
/// ScriptableObject that stores the differents TimelineSliderElementsPrefabs for each slider type.
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObjects/TimelineSlider/TimelineSliderElementsPackage", fileName = "TimelineSliderElementsPackage")]
public class TimelineSliderElementsPackage : ScriptableObject
{
    [SerializeField] private TimelineSliderElementsPrefabs _freemiumPrefabs;
    [SerializeField] private TimelineSliderElementsPrefabs _premiumPrefabs;

    /// <summary>
    /// TimelineSlider passes IsPremiumRoutine: false returns the freemium set and true the premium
    /// set.
    /// </summary>
    public TimelineSliderElementsPrefabs GetPrefabs(bool subscription)
    {
        if (!subscription)
        {
            return _freemiumPrefabs;
        }

        return _premiumPrefabs;
    }
}
