/*
 * Draws two circle sprites whose radii equal the enemy's minimum and maximum allowed distance from
 * the player. The circles fade in when the player is near either edge of that ring and fade out
 * when the player is well inside it. Initialize stores the distance values and sets the first
 * scale. Each frame after SetEnabled, the circles are rescaled if either distance has a non-zero
 * scalingFactor, and then their alpha is updated. Fades run as coroutines. The _showing and
 * _hiding flags stop a fade from being restarted, and StopAllCoroutines cancels a fade already
 * running in the other direction.
 */
using System.Collections;
using UnityEngine;

public class SpacingWarmUpEnemyCircles : MonoBehaviour
{
    public const float TIME_TO_REACH_MAX_ALPHA = 0.2f;
    private FloatLogaritmic _minDistanceFromPlayer;
    private FloatLogaritmic _maxDistanceFromPlayer;
    private float _distancePercentageToShowCircles;
    private float _distanceToShowCircles;

    [SerializeField]
    private GameObject _interiorCircle;
    [SerializeField]
    private GameObject _exteriorCircle;
    private SpriteRenderer _interiorCircleSprite;
    private SpriteRenderer _exteriorCircleSprite;
    private Transform _player;

    private bool _showing;
    private bool _hiding;
    private bool _enabled;

    public void Initialize(FloatLogaritmic _minDistance, FloatLogaritmic _maxDistance, float distanceToShowCircles, Transform player)
    {
        _minDistanceFromPlayer = _minDistance;
        _maxDistanceFromPlayer = _maxDistance;
        // The percentage is converted to a fraction of the ring's width. For example, 20 becomes
        // 0.2.
        _distancePercentageToShowCircles = distanceToShowCircles / 100f;
        _interiorCircleSprite = _interiorCircle.GetComponent<SpriteRenderer>();
        _exteriorCircleSprite = _exteriorCircle.GetComponent<SpriteRenderer>();
        _player = player;
        UpdateCirclesRange();
    }

    private void Update() 
    {
        if(!_enabled)
        {
            return;
        }

        // When both scaling factors are zero, the scale set in Initialize is kept and no per-frame
        // rescale happens.
        if(_minDistanceFromPlayer.scalingFactor != 0f || _maxDistanceFromPlayer.scalingFactor != 0f)
        {
            UpdateCirclesRange();
        }
        
        UpdateCirclesAlpha();
    }

    private void UpdateCirclesRange()
    {
        // The scale is a diameter, so each radius is doubled.
        _interiorCircle.transform.localScale = new Vector3(_minDistanceFromPlayer.GetValue() * 2, _minDistanceFromPlayer.GetValue() * 2, 1);
        _exteriorCircle.transform.localScale = new Vector3(_maxDistanceFromPlayer.GetValue() * 2, _maxDistanceFromPlayer.GetValue() * 2, 1);
        // The margin is the ring width times the fraction. With min 2, max 5 and 20 percent, the
        // scales are 4 and 10, the width is 3 and the margin is 0.6.
        _distanceToShowCircles = ((_exteriorCircle.transform.localScale.x / 2) - (_interiorCircle.transform.localScale.x / 2)) * _distancePercentageToShowCircles;
    }

    public float GetMinDistanceFromPlayer()
    {
        return _minDistanceFromPlayer.GetValue();
    }

    public float GetMaxDistanceFromPlayer()
    {
        return _maxDistanceFromPlayer.GetValue();
    }

    private void UpdateCirclesAlpha()
    {
        float distanceToEnemy = (_interiorCircle.transform.position - _player.position).magnitude;
        // With the example margin, the circles show when the player is closer than 2.6 or farther
        // than 4.4, and hide between those distances.
        float interiorCircleLimitRadius = (_interiorCircle.transform.localScale.x / 2) + _distanceToShowCircles;
        float exteriorCircleLimitRadius = (_exteriorCircle.transform.localScale.x / 2) - _distanceToShowCircles;

        if (distanceToEnemy < interiorCircleLimitRadius || distanceToEnemy > exteriorCircleLimitRadius)
        {
            ShowCircles();
        }
        else
        {
            HideCircles();
        }
    }

    private void ShowCircles()
    {
        // Only the interior sprite's alpha is checked, because SetCirclesAlpha always gives both
        // sprites the same value.
        if (_interiorCircleSprite.color.a >= 1 || _showing)
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(SetAlpha(true));
    }

    private void HideCircles()
    {
        if (_interiorCircleSprite.color.a <= 0 || _hiding)
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(SetAlpha(false));
    }

    private IEnumerator SetAlpha(bool show)
    {
        _showing = show;
        _hiding = !show;

        float initialAlpha = _interiorCircleSprite.color.a;
        // The duration scales with the remaining alpha change. A fade in from 0.4 takes 0.6 * 0.2
        // = 0.12 s, and a full fade takes 0.2 s.
        float timeToReach = (show ? 1.0f - initialAlpha : initialAlpha) * TIME_TO_REACH_MAX_ALPHA;

        float time = 0;
        while (time < timeToReach)
        {
            // Yielding first applies the first step on the next frame. Lerp clamps the ratio at 1
            // when time overshoots.
            yield return null;
            time += Time.deltaTime;

            float alpha = Mathf.Lerp(initialAlpha, show ? 1 : 0, time / timeToReach);
            SetCirclesAlpha(alpha);
        }
        // Snaps to the exact target, which also covers a zero duration where the loop never runs,
        // before the flags clear.
        SetCirclesAlpha(show ? 1 : 0);
        _showing = false;
        _hiding = false;
    }

    private void SetCirclesAlpha(float alpha)
    {
        _interiorCircleSprite.color = new Color(_interiorCircleSprite.color.r, _interiorCircleSprite.color.g, _interiorCircleSprite.color.b, alpha);
        _exteriorCircleSprite.color = new Color(_exteriorCircleSprite.color.r, _exteriorCircleSprite.color.g, _exteriorCircleSprite.color.b, alpha);
    }

    public void SetEnabled()
    {
        this._enabled = true;
    }
}
