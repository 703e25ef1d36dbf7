using UnityEngine;

// change sprite display method for a colored button in Disabled state
public class TransparentDisabledHandler : MonoBehaviour, IDisabledStateHandle
{
    /// <summary>
    /// Disabled buttons are drawn at half opacity, and 1 is restored on enable.
    /// </summary>
    private const float ALPHA = 0.5f;
    
    private CanvasGroup _canvasGroup;
    
    void Awake()
    {
        // Added at runtime; the CanvasGroup fades the whole button and its children.
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    public void DisableState()
    {
        if (_canvasGroup)
        {
            _canvasGroup.alpha = ALPHA;
        }
    }

    public void EnableState()
    {
        if (_canvasGroup)
        {
            _canvasGroup.alpha = 1f;
        }
    }
}
