/*
 * Watches a target transform against an oriented box and drives a zone shader. A startup delay
 * first hides the zone and sets its colors. After that, each LateUpdate reports inside/outside
 * changes through OnIsInsideZoneChanged and shows the zone only while the target is outside or
 * within distanceToEdge of the edge, hiding it otherwise. Nothing is evaluated until the delay has
 * finished and a target is set, in either order.
 */
using System;
using System.Collections;
using UnityEngine;

public class LaneZone : MonoBehaviour
{
    [Header("Oriented Box")]
    [SerializeField]
    private OrientedBoxProvider orientedBox;

    [SerializeField]
    private ZoneShaderController shaderController;

    [SerializeField]
    private float distanceToEdge = 0.3f;

    [Header("Color to turn to")]
    [SerializeField]
    private Color edgeColor = Color.red;

    [SerializeField]
    private Color insideColor = Color.red;

    private bool _isInsideZone;
    private Transform _target;
    private bool _completedDelay;

    public event Action<bool> OnIsInsideZoneChanged;

    private OrientedBox2D Box => orientedBox.Box;

    private void Awake()
    {
        // Replaces whatever was assigned in the inspector with the component on this same object.
        shaderController = GetComponent<ZoneShaderController>();
    }

    private void Start()
    {
        StartCoroutine(HideAndColorDelay());
    }

    public IEnumerator HideAndColorDelay()
    {
        _completedDelay = false;
        yield return new WaitForSeconds(3f);
        shaderController.Hide();
        yield return new WaitForSeconds(1f);
        shaderController.ChangeColor(edgeColor, insideColor, 0f, 0f);
        _completedDelay = true;

        // A target set during the delay gets its initial state sent here. The send is forced so
        // listeners receive it even though nothing changed.
        if (_target != null)
            EvaluateInsideAndNotify(true);
    }

    public void SetTarget(Transform target)
    {
        _target = target;

        if (_completedDelay && _target != null)
            EvaluateInsideAndNotify(true);
    }

    private void LateUpdate()
    {
        if (_target == null || !_completedDelay)
            return;

        EvaluateInsideAndNotify(false);

        // When the proximity check already showed the zone, the outside check is skipped.
        if (!ShowDueToProximity() && !ShowDueToBeingOutside())
            shaderController.Hide();
    }

    private void EvaluateInsideAndNotify(bool forceNotify = false)
    {
        bool inside = Box.Contains(_target.position);
        if (forceNotify || _isInsideZone != inside)
        {
            _isInsideZone = inside;
            OnIsInsideZoneChanged?.Invoke(_isInsideZone);
        }
    }

    private bool ShowDueToProximity()
    {
        if (Box.DistanceToEdge(_target.position) < distanceToEdge)
        {
            shaderController.Show();
            return true;
        }
        return false;
    }

    private bool ShowDueToBeingOutside()
    {
        if (!Box.Contains(_target.position))
        {
            shaderController.Show();
            return true;
        }
        return false;
    }
}
