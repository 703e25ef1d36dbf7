/*
 * Shows a circle sized only from the range it is given; it neither moves nor aims.
 */
using UnityEngine;

public class PreCastIndicatorRange: PreCastIndicatorBase
{
    private MeshRenderer _meshRenderer;
    
    protected override void Awake()
    {
        _meshRenderer = GetComponentInChildren<MeshRenderer>();
        base.Awake();
    }

    public override void Indicate()
    {
        base.Indicate();
        _meshRenderer.enabled = true;
    }

    public override void Cancel()
    {
        base.Cancel();
        _meshRenderer.enabled = false;
    }

    public override void SetSize(IndicatorSize size)
    {
        // The range is a radius, so the scale uses twice it: range 5 gives a 10 by 10 circle.
        _meshRenderer.transform.localScale = new Vector3(size.range * 2, size.range * 2, 1);
    }
}
