using UnityEngine;

// change sprite display method for a colored button in Disabled state
public class GreyDisabledHandler : MonoBehaviour, IDisabledStateHandle
{
    private GreyScaleGroup _grayScaleGroup;
    
    private void Awake()
    {
        // The component is added at runtime, so the prefab does not need its own GreyScaleGroup.
        _grayScaleGroup = gameObject.AddComponent<GreyScaleGroup>();
    }

    public void DisableState()
    {
        _grayScaleGroup?.SetGrayScale();
    }

    public void EnableState()
    {
        _grayScaleGroup?.SetColorScale();
    }
}
