/*
 * Turns the object grey when it starts and back to colour when it is destroyed.
 */
using UnityEngine;

public abstract class GreyScaleBase : MonoBehaviour
{
    public abstract void SetColorScale();
    public abstract void SetGreyScale();

    protected void Start()
    {
        SetGreyScale();
    }

    protected void OnDestroy()
    {
        SetColorScale();
    }
}
