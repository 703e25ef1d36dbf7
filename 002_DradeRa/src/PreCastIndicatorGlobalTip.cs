/*
 * Shows a sprite at the mouse position, pointing away from the owner, and hides it while the mouse
 * is close to the owner.
 */
using UnityEngine;

public class PreCastIndicatorGlobalTip : PreCastIndicatorBase
{
    private const float DEFAULT_WIDTH = 1.0f;
    
    private SpriteRenderer _spriteRenderer;
    
    private float width;
    private float range;
    
    protected override void Awake()
    {
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        base.Awake();
    }

    public override void Indicate()
    {
        base.Indicate();
        AimAtMouse();
        _spriteRenderer.enabled = true;
    }

    public override void Cancel()
    {
        base.Cancel();
        _spriteRenderer.enabled = false;
    }
    

    public override void SetSize(IndicatorSize size)
    {
        width = size.width > 0f ? size.width : DEFAULT_WIDTH;
        // Derived from the width, not size.range: width 2 gives a range of 3, which is both the
        // sprite's length and the hide distance.
        range = size.width > 0f ? size.width * 1.5f : 1.5f;

        _spriteRenderer.size = new Vector2(width, range);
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
        transform.position = mouseWorldPosition;

        // The distance includes any height difference between the indicator and the owner; with
        // range 3, a mouse point 2.5 away keeps the sprite hidden until it moves farther out.
        if (Vector3.Distance(transform.position, _casteable.Owner.transform.position) <= range)
        {
            _spriteRenderer.enabled = false;
            return;
        }

        _spriteRenderer.enabled = true;
        Vector3 casterPosition = _casteable.Owner.transform.position;
        casterPosition.y = mouseWorldPosition.y;
        transform.forward = (transform.position - casterPosition).normalized;
    }
}
