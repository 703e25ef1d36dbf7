/*
 * Holds one element's tooltip keys and configuration and forwards show and hide requests to the
 * shared Tooltip.Instance. When no Tooltip exists, both calls do nothing. In the editor,
 * OnValidate moves the legacy verticalDistance into offset.y.
 */
using UnityEngine;

public class TooltipTrigger : MonoBehaviour
{
    [SerializeField] private string _titleKey = "";
    [SerializeField] private string _descriptionKey = "";
    [SerializeField] private TooltipConfiguration _tooltipConfiguration;

    private void OnDisable()
    {
        // Hides the tooltip when the element is disabled, since no pointer-exit event will arrive
        // to hide it.
        HideDescription();
    }

    public void ShowDescription()
    {
        // The x and y of this transform's position are passed through, and Tooltip assigns them
        // directly to the panel's position.
        Tooltip.Instance?.ShowDescription(_titleKey, _descriptionKey, new Vector2(transform.position.x, transform.position.y),
            _tooltipConfiguration);
    }

    public void HideDescription()
    {
        Tooltip.Instance?.HideDescription();
    }

    public void SetTooltipTitle(string key)
    {
        _titleKey = key;
    }
    
    public void SetTooltipDescription(string key)
    {
        _descriptionKey = key;
    }

    public void SetTooltipConfiguration(TooltipConfiguration tooltipConfiguration)
    {
        _tooltipConfiguration = tooltipConfiguration;
    }

    private void OnValidate()
    {
        // Runs when the inspector changes. It copies the legacy distance into offset.y, keeps
        // offset.x, and zeroes the old field so the move happens once.
        if (_tooltipConfiguration != null && _tooltipConfiguration.verticalDistance != 0f)
        {
            _tooltipConfiguration.offset = new Vector2(_tooltipConfiguration.offset.x, _tooltipConfiguration.verticalDistance);
            _tooltipConfiguration.verticalDistance = 0f;
        }
    }
}
