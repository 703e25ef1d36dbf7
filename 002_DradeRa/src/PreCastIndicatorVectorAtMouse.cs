/*
 * Places a sprite at the mouse point, held within the cast range of the owner, and turns it to
 * point from the owner toward the mouse.
 */
using UnityEngine;

public class PreCastIndicatorVectorAtMouse : PreCastIndicatorBase
{
    private SpriteRenderer _spriteRenderer;

    protected override void Awake()
    {
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        transform.SetParent(null);
        transform.rotation = Quaternion.identity;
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
        // Ignores size.range and takes the pawn's own indicator range instead, so SetCasteable
        // must run before SetSize; the width is used as given, with no fallback.
        float abilityRange = _casteable.RangeHandler.GetPawnOwnIndicatorSize().range;

        _spriteRenderer.size = new Vector2(size.width, abilityRange);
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
        Vector3 startPosition = _casteable.Owner.transform.position;
        startPosition.y = transform.position.y;

        Vector3 mouseWorldPosition = CameraController.mouseRayCastData.hitTerrainPosition;
        mouseWorldPosition.y = transform.position.y;

        Vector3 direction = mouseWorldPosition - startPosition;
        // With the mouse on the owner there is no direction to face, so the last pose is kept.
        if (direction.sqrMagnitude <= Mathf.Epsilon)
        {
            return;
        }

        float maxDistance = _casteable.RangeHandler.GetRangeToCast();
        // A range of 0 or less means no clamp; with range 5 and the mouse 8 away, the sprite is
        // placed 5 units out along the same direction.
        if (maxDistance > 0f && direction.sqrMagnitude > maxDistance * maxDistance)
        {
            mouseWorldPosition = startPosition + direction.normalized * maxDistance;
        }

        transform.position = mouseWorldPosition;
        transform.rotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
    }
}
