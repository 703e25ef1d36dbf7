/*
 * Places and animates the click marker on the ground, picking its sprite from the given enum and
 * its colour either from a fixed move-attack colour or from a distance-based list read from
 * AimTargetConfig in Awake. The distance colour blends between neighbouring entries of that list,
 * so the list must stay in ascending range order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AimTargetController : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;
    private float _positionY;
    private Transform _playerTrasnform;
    private Color _moveAttackColor;
    private List<ColorInRange> _colorWaterfall;
    private Animator _animator;
    [SerializeField] private List<Sprite> _sprites;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // The marker keeps this spawn height, and ShowAim overwrites the clicked position's y with
        // it.
        _positionY = transform.position.y;

        AimTargetConfig config = ResourcesFactory.Get<AimTargetConfig>("AimTargetConfig");
        _colorWaterfall = config.coloronRangeWaterfall;
        _moveAttackColor = config.moveAttackColor;
    }

    public void ShowAim(Vector3 position, bool isMoveAttack, AimTargetSprite spriteType)
    {
        position.y = _positionY;
        transform.position = position;
        _spriteRenderer.color = isMoveAttack ? _moveAttackColor : GetColorBasedOnDistance();
        // The enum value is used as a list index, so _sprites needs an entry for each value in
        // enum order.
        _spriteRenderer.sprite = _sprites[(int)spriteType];
        _animator.SetTrigger("Click");
    }

    private Color GetColorBasedOnDistance()
    {
        if (_playerTrasnform == null)
            _playerTrasnform = MobaTrainingParent.GetChampionPlayer().transform;

        // Distance is measured from the marker's new position to the player champion, then
        // converted with EasingUtil.EspaceUniToLol so it compares with the ranges in the list.
        float distanceInLol = EasingUtil.EspaceUniToLol(Vector3.Distance(transform.position, _playerTrasnform.position));

        // Expects at least one entry; anything at or inside the first range gets the first colour
        // unblended.
        if (distanceInLol <= _colorWaterfall[0].range)
            return _colorWaterfall[0].color;

        for (int i = 1; i < _colorWaterfall.Count; i++)
        {
            // Example with ranges 500 and 1000: a distance of 750 falls in the second entry and
            // blends 250/500, halfway between the two colours.
            if (distanceInLol <= _colorWaterfall[i].range)
                return GetColorGradient(_colorWaterfall[i - 1], _colorWaterfall[i], distanceInLol);
        }
           

        // Past the last range the last colour is used as is.
        return _colorWaterfall[_colorWaterfall.Count - 1].color;
    }

    private Color GetColorGradient(ColorInRange firstColorInRange, ColorInRange secondColorInRange, float distance)
    {
        float distanceBaseZeroInRange = distance - firstColorInRange.range;
        float rangeBaseZero = secondColorInRange.range - firstColorInRange.range;
        // Position of the distance between the two ranges, from 0 at the lower one to 1 at the
        // upper one; Color.Lerp clamps it to that span.
        float relativeDistance = distanceBaseZeroInRange / rangeBaseZero;

        return Color.Lerp(firstColorInRange.color, secondColorInRange.color, relativeDistance);
    }

    public void AddWaterfall(List<ColorInRange> waterfall)
    {
        for (int i = 0; i < waterfall.Count; i++)
        {
            _colorWaterfall.Add(waterfall[i]);
        }

        // Sorting descending then reversing leaves the list in ascending range order, which
        // GetColorBasedOnDistance relies on.
        _colorWaterfall = _colorWaterfall.OrderByDescending(wf => wf.range).ToList();
        _colorWaterfall.Reverse();
    }
}

[System.Serializable]
public struct ColorInRange
{
    /// <summary>
    /// Upper distance bound for this colour, compared against the converted distance.
    /// </summary>
    public int range;
    public Color color;
    public ColorInRange(int range, Color color)
    {
        this.range = range;
        this.color = color;
    }
}
