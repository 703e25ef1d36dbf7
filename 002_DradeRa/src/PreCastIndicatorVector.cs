/*
 * Shows a sprite that turns to face the mouse each frame while indicating, its length set from the
 * range and its thickness from the width.
 */
using UnityEngine;

public class PreCastIndicatorVector : PreCastIndicatorBase
{
    private const float DEFAULT_WIDTH = 1.0f;
    private const float DEFAULT_RANGE = 1.0f;
    
    private SpriteRenderer _spriteRenderer;
    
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
        float width = size.width > 0f ? size.width : DEFAULT_WIDTH;
        float range = size.range > 0f ? size.range : DEFAULT_RANGE;

        // Length comes first here, unlike the global indicators; non-positive values fall back to
        // 1.
        _spriteRenderer.size = new Vector2(range, width);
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
        // Flattened to the indicator's height so LookAt only turns it around the vertical axis.
        mouseWorldPosition.y = transform.position.y;
        transform.LookAt(mouseWorldPosition, Vector3.up);
    }
}
