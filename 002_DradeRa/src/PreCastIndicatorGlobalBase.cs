/*
 * Shows a sprite that turns to face the mouse each frame while indicating; its size follows only
 * the width it is given.
 */
using UnityEngine;

public class PreCastIndicatorGlobalBase : PreCastIndicatorBase
{
    private const float DEFAULT_WIDTH = 1.0f;
    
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
        // The range in the size is ignored: the sprite's length is 1.5 times the width, so width 2
        // gives a 2 by 3 sprite, and a non-positive width falls back to 1 by 1.5.
        float spawnRange = size.width > 0f ? size.width * 1.5f : 1.5f;

        _spriteRenderer.size = new Vector2(width, spawnRange);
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
        transform.LookAt(mouseWorldPosition, Vector3.up);
    }
}
