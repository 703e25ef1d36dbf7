/*
 * Shows a circle on the terrain under the mouse while indicating, optionally held within the
 * skillshot's range of the owner.
 */
using UnityEngine;

public class PreCastIndicatorCircularAtMouse : PreCastIndicatorBase
{
    private MeshRenderer _meshRenderer;
    
    [SerializeField]
    private bool _stickAtMaxRange;
    
    private float skillshotRange;

    protected override void Awake()
    {
        _meshRenderer = GetComponentInChildren<MeshRenderer>();
        // Detached and reset to identity so the circle is placed in world space and does not
        // follow or turn with its former parent.
        transform.SetParent(null);
        transform.rotation = Quaternion.identity;
        base.Awake();
    }

    public override void Indicate()
    {
        base.Indicate();
        AimAtMouse();
        _meshRenderer.enabled = true;
    }

    public override void Cancel()
    {
        base.Cancel();
        _meshRenderer.enabled = false;
    }

    public override void SetSize(IndicatorSize size)
    {
        skillshotRange = size.range;
        // The width is treated as a diameter and halved for the scale; the range is only kept for
        // the max-range clamp.
        _meshRenderer.transform.localScale = new Vector3(size.width / 2, size.width / 2, 1);
    }

    private void Update()
    {
        if (!_indicating)
        {
            return;
        }
        AimAtMouse();
    }

    private void AimAtMouse()
    {
        Vector3 mouseWorldPosition = CameraController.mouseRayCastData.hitTerrainPosition;
        mouseWorldPosition.y = transform.position.y;

        float currentRange = skillshotRange;

        if (_stickAtMaxRange)
        {
            Vector3 ownerPosition = _casteable.Owner.transform.position;
            ownerPosition.y = transform.position.y;

            float distance = Vector3.Distance(mouseWorldPosition, ownerPosition);
            if (distance > currentRange)
            {
                // Pulls the point back along the owner-to-mouse line to exactly the range: with
                // range 4 and the mouse 10 away, t is 0.4 and the circle sits 4 units from the
                // owner.
                mouseWorldPosition = Vector3.Lerp(ownerPosition, mouseWorldPosition, currentRange / distance);
            }
        }

        transform.position = mouseWorldPosition;
    }
}
