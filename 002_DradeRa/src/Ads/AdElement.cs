/*
 * Enabling and disabling this object start and end one timed AdTracking impression, but only while
 * tracking is switched on.
 */
using UnityEngine;

namespace Ads
{
    public class AdElement : MonoBehaviour
{
    [SerializeField] private string _id;
    public string Id => _id;
    
    private void OnEnable()
    {
        if (AdTracking.Enabled)
            AdTracking.RegisterAdImpressionStart(this);
    }

    private void OnDisable()
    {
        if (AdTracking.Enabled)
            AdTracking.RegisterAdImpressionEnd(this);
    }
}
}
