/*
 * Spawns the indicator prefabs as children of this object, keeping two lists: dynamic and static.
 * Each indicator is given the casteable it shows. Sizing and show or hide then act on one list or
 * on both. InstantiateIndicator has to run first; until then both lists are empty and
 * HasIndicators is false. Calling it again adds a second set of indicators to the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adicione no prefab da skill
/// </summary>
public class PreCasteableIndicatorManager : MonoBehaviour
{
    [SerializeField]
    protected GameObject[] _preCastIndicatorsPrefabs = Array.Empty<GameObject>();
    [SerializeField]
    protected GameObject[] _preCastStaticIndicatorsPrefabs = Array.Empty<GameObject>();

    protected List<PreCastIndicatorBase> _dynamicIndicators = new List<PreCastIndicatorBase>();
    protected List<PreCastIndicatorBase> _staticIndicators = new List<PreCastIndicatorBase>();

    public bool HasIndicators => _dynamicIndicators.Count + _staticIndicators.Count > 0;

    public void InstantiateIndicator(BaseCasteable casteable)
    {
        foreach(var indicatorPrefab in _preCastIndicatorsPrefabs)
        {
            var indicatorInstance = Instantiate(indicatorPrefab, this.transform);
            // Each prefab needs a PreCastIndicatorBase on its root object, because the result is
            // used immediately.
            var indicator = indicatorInstance.GetComponent<PreCastIndicatorBase>();
            indicator.SetCasteable(casteable);

            _dynamicIndicators.Add(indicator);
        }

        foreach(var indicatorStaticPrefab in _preCastStaticIndicatorsPrefabs)
        {
            var indicatorInstance = Instantiate(indicatorStaticPrefab, this.transform);
            var indicator = indicatorInstance.GetComponent<PreCastIndicatorBase>();
            indicator.SetCasteable(casteable);

            _staticIndicators.Add(indicator);
        }
    }

    public virtual void SetStaticIndicatorsSize(IndicatorSize size, BaseCasteable casteableToIndicate)
    {
        foreach(var indicator in _staticIndicators)
        {
            indicator.SetSize(size);
        }
    }

    public virtual void SetDynamicIndicatorsSize(IndicatorSize size, BaseCasteable casteableToIndicate)
    {
        foreach(var indicator in _dynamicIndicators)
        {
            indicator.SetSize(size);
        }
    }

    /// <summary>
    /// Dynamic indicators change state before static ones.
    /// </summary>
    public void SetIndicationState(bool active)
    {
        SetDynamicIndicatorsState(active);
        SetStaticIndicatorsState(active);
    }

    public void SetDynamicIndicatorsState(bool active)
    {
        foreach(var indicator in _dynamicIndicators)
        {
            if (active) indicator.Indicate();
            else indicator.Cancel();
        }
    }

    public void SetStaticIndicatorsState(bool active)
    {
        foreach(var indicator in _staticIndicators)
        {
            if (active) indicator.Indicate();
            else indicator.Cancel();
        }
    }

    /// <summary>
    /// Only dynamic indicators of type PreCastIndicatorVectorResizable receive the minimum range.
    /// Other dynamic indicators and all static ones are left unchanged.
    /// </summary>
    public void SetResizableMinRange(float minRange)
    {
        foreach(var indicator in _dynamicIndicators)
        {
            switch (indicator)
            {
                case PreCastIndicatorVectorResizable resizableIndicator:
                    resizableIndicator.SetMinRange(minRange);
                    break;
            }
        }
    }
}
