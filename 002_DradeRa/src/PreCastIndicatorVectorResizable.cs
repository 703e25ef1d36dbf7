/*
 * Shows a sprite pointing at the mouse whose length follows the mouse's distance from the owner,
 * kept between a minimum and a maximum.
 */
using UnityEngine;

public class PreCastIndicatorVectorResizable : PreCastIndicatorBase
{
    private const float DEFAULT_WIDTH = 1.0f;
    private const float DEFAULT_RANGE = 1.0f;

    private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// Zero until SetMinRange is called, so by default the sprite may shrink to zero length.
    /// </summary>
    private float _casteableMinRange;
    private float _casteableMaxRange;
    private float _casteableWidth;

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
        _casteableWidth = size.width > 0f ? size.width : DEFAULT_WIDTH;
        _casteableMaxRange = size.range > 0f ? size.range : DEFAULT_RANGE;
        _spriteRenderer.size = new Vector2(_casteableMaxRange, _casteableWidth);
    }

    public void SetMinRange(float minRange)
    {
        _casteableMinRange = minRange;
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

        Vector3 casterPosition = _casteable.Owner.transform.position;
        casterPosition.y = transform.position.y;
        // Both points sit at the indicator's height, so only horizontal distance counts.
        float distanceToCaster = Vector3.Distance(mouseWorldPosition, casterPosition);

        // Only the length changes; the sprite's position is left alone. With minimum 2 and maximum
        // 6, a mouse 1 away gives length 2, 8 away gives 6, and 4 away gives 4.
        float clampedRange = distanceToCaster;
        if (distanceToCaster > _casteableMaxRange)
        {
            clampedRange = _casteableMaxRange;
        }
        else if (distanceToCaster < _casteableMinRange)
        {
            clampedRange = _casteableMinRange;
        }

        _spriteRenderer.size = new Vector2(clampedRange, _casteableWidth);
    }
}
