/*
 * Builds a tooltip in Start for an inspector-chosen Selectable through TooltipFactory. Without a
 * Selectable, or with both keys empty, it only logs. In the editor it also draws a preview of the
 * anchor offset and tooltip box when the object is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TooltipSelectable : MonoBehaviour
{
    [Header("Target")]
    [Tooltip("When you hover this item it will show the tooltip")]
    [SerializeField] private Selectable _tooltipSelectable;

    [Header("Keys")]
    [Space(10)]
    [SerializeField] private string _titleKey = "";
    [SerializeField] private string _descriptionKey = "";

    [Header("Configuration")]
    [Space(10)]
    [SerializeField] private TooltipConfiguration _tooltipConfiguration;

    private void Awake()
    {
        if (_tooltipSelectable == null)
        {
            // If none was assigned in the inspector, it falls back to a Selectable on the same
            // GameObject.
            _tooltipSelectable = GetComponent<Selectable>();
        }
    }

    private void Start()
    {
        // Awake's fallback has already run, so null here means the GameObject itself has no
        // Selectable either.
        if (_tooltipSelectable == null)
        {
            Debug.LogError(">>> [TooltipSelectable] Selectable is missing");
            return;
        }

        if (string.IsNullOrEmpty(_titleKey) && string.IsNullOrEmpty(_descriptionKey))
        {
            Debug.LogWarning(">>> [TooltipSelectable] No title or description key set – tooltip skipped.");
            return;
        }

        TooltipFactory.CreateTooltip(
            _tooltipSelectable,
            _tooltipConfiguration ?? new TooltipConfiguration(),
            _titleKey,
            _descriptionKey
        );
    }

    private void OnDrawGizmosSelected()
    {
        if (_tooltipSelectable == null)
        {
            return;
        }

        Gizmos.color = Color.green;

        Vector3 start = transform.position;

        if (_tooltipConfiguration != null)
        {
            float verticalSign = _tooltipConfiguration.displayAbove ? 1 : -1;
            // The preview uses the raw reference-pixel offset, without the screen-size scaling
            // Tooltip applies at runtime.
            Vector3 offsetFromBottom = new Vector3(
                _tooltipConfiguration.offset.x,
                _tooltipConfiguration.offset.y * verticalSign,
                0
            );

            Vector3 end = start + offsetFromBottom;
            Gizmos.DrawSphere(end, 2f);
            Gizmos.DrawLine(start, end);

            // The box height is fixed at 50. Shifting the box centre by half that height puts its
            // near edge on the end point. For example, offset (0, 45) shown above draws a box from
            // 45 to 95 units above the object.
            float height = 50f;
            Vector3 heightOffset = new Vector3(0f, (height / 2) * verticalSign, 0f);
            Gizmos.DrawWireCube(end + heightOffset, new Vector3(_tooltipConfiguration.textWidth, height, 0));
        }
    }
}
