/*
 * Animates one clickable circle in the mouse precision drill. After spawning, the circle grows
 * from a tiny size to its maximum and then shrinks back, taking the set time each way, while a
 * reaction timer runs. If it runs out, a real target (named "Target") counts as expired, and every
 * circle then plays a fading red wave before destroying itself. The manager calls OnClick and
 * TargetHit when the cursor lands on the circle. TargetHit cancels the animation; a real target
 * gets its precision scored and is removed through the spawner, while a trap goes straight to the
 * red wave. Size, time and manager must be set before Start runs.
 */
using UnityEngine;

public class MousePrecisionClickTarget : BaseClickTarget
{
    private const float MIN_RADIUS = 0.01f;

    private const float DECAL_TIME_MULTIPLIER = 0.5f;

    public MousePrecisionHit targetMouseHit;

    public Sprite borderHitSprite;

    public Sprite trapSprite;

    [SerializeField]
    private SpriteRenderer _spriteRenderer;

    [SerializeField]
    private GameObject _successSprite;

    [SerializeField]
    private GameObject _mistakeSprite;

    private CircleCollider2D _collider;

    private float _maxRadius;

    private Vector2 _minTargetSize;

    private Vector2 _maxTargetSize;

    private float _timeToReachMaxRadius;

    private float _reactionTimer;

    private MousePrecisionManager _mousePrecisionManager;

    /// <summary>
    /// The lifetime argument is not used; the duration comes from SetTimeToReachMaxRadius.
    /// </summary>
    public override void InitializeTarget(ITargetSolver targetSolver, float lifetime, KeyAction interactKey)
    {
        _targetSolver = targetSolver;
        _interactKeyAction = interactKey;
        _targetType = ETargetTypes.Click;
    }

    private void Start()
    {
        _collider = gameObject.GetComponent<CircleCollider2D>();
        _spriteRenderer.drawMode = SpriteDrawMode.Sliced;
        _minTargetSize = new Vector2(0.01f, 0.01f);
        _spriteRenderer.size = _minTargetSize;
        _reactionTimer = 0f;
        // If _timeToReachMaxRadius is still 0 here, both loops are skipped and the circle goes
        // straight to its wave.
        StartCoroutine(ExpandCoroutine());
    }
    /// <summary>
    /// Left empty, so all per-frame work here runs in the coroutines.
    /// </summary>
    protected override void Update() 
    { 
    }

    private System.Collections.IEnumerator ExpandCoroutine()
    {
        float timer = 0f;
        while (timer < _timeToReachMaxRadius)
        {
            // percentage runs from 0 toward 1. With a 2 second time, 1 second in gives 0.5,
            // halfway between the min and max size.
            Expand(timer / _timeToReachMaxRadius);
            timer += Time.deltaTime;
            yield return null;
        }
        StartCoroutine(ShrinkCoroutine());
    }

    private System.Collections.IEnumerator ShrinkCoroutine()
    {
        float timer = 0f;
        while (timer < _timeToReachMaxRadius)
        {
            Shrink(timer / _timeToReachMaxRadius);
            timer += Time.deltaTime;
            yield return null;
        }
        // Only an untouched real target counts as expired; a trap that shrinks away unclicked is
        // no error.
        if (name == "Target")
        {
            _targetSolver.AddFailure(_targetType, EFailureType.Disappear);
            AudioManager.instance.PlayEffectUp(1);
        }
        StartCoroutine(MistakeWaveCoroutine());
    }

    private System.Collections.IEnumerator MistakeWaveCoroutine()
    {
        SpriteRenderer hitRenderer = null;
        MousePrecisionHit mouseHitGO  = null;
        // Disabled so clicks during the wave are not registered again.
        _collider.enabled = false;
        if (name != "Target")
        {
            hitRenderer = Object.Instantiate(_mistakeSprite, transform.position, Quaternion.identity).GetComponent<SpriteRenderer>();
            hitRenderer.size = _spriteRenderer.size * 1.2f;
            hitRenderer.color = Color.red;
        }
        else
        {
            mouseHitGO = Object.Instantiate(targetMouseHit, transform.position, Quaternion.identity);
            mouseHitGO.SetColor(Color.red);
        }
        SetSprite(borderHitSprite);
        SetColor(Color.red);
        float timer = 0f;
        // The wave lasts half the grow time. During it the red border grows to full size while
        // alpha falls from 1 to 0.
        float maxTime = _timeToReachMaxRadius * 0.5f;
        while (timer < maxTime)
        {
            Expand(timer / maxTime);
            SetFadeOut(timer / maxTime);
            timer += Time.deltaTime;
            yield return null;
        }
        if (name != "Target" && hitRenderer)
        {
            Object.Destroy(hitRenderer.gameObject);
        }
        else if (mouseHitGO)
        {
            Object.Destroy(mouseHitGO.gameObject);
        }
        ToDestroy();
    }

    private void Expand(float percentage)
    {
        // Reaction time accumulates over every frame of growing and shrinking until the circle is
        // hit.
        _reactionTimer += Time.deltaTime;
        _spriteRenderer.size = Vector2.Lerp(_minTargetSize, _maxTargetSize, percentage);
        // The collider radius is half the sprite width, so a width of 2 gives a radius of 1.
        _collider.radius = _spriteRenderer.size.x / 2f;
    }

    private void Shrink(float percentage)
    {
        _reactionTimer += Time.deltaTime;
        _spriteRenderer.size = Vector2.Lerp(_maxTargetSize, _minTargetSize, percentage);
        _collider.radius = _spriteRenderer.size.x / 2f;
    }

    private void SetFadeOut(float percentage)
    {
        _spriteRenderer.color = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, Mathf.Lerp(1f, 0f, percentage));
    }

    public void TargetHit(Vector3 hitPosition, float afterHitDelay)
    {
        // Stopping the grow and shrink coroutines keeps a hit target from later being counted as
        // expired.
        StopAllCoroutines();
        StartCoroutine(TargetHitCoroutine(hitPosition, afterHitDelay));
    }

    private System.Collections.IEnumerator TargetHitCoroutine(Vector3 hitPosition, float afterHitDelay)
    {
        if (gameObject.name != "Target")
        {
            _collider.enabled = false;
            StartCoroutine(MistakeWaveCoroutine());
            yield break;
        }

        CalculatePrecision(hitPosition);
        SpriteRenderer hitRenderer = Object.Instantiate(_successSprite, transform.position, Quaternion.identity).GetComponent<SpriteRenderer>();
        hitRenderer.size = _spriteRenderer.size * 1.2f;

        // Hides the circle's own sprite while the success and hit markers show.
        SetSprite(null);

        // Places the hit marker 0.1 lower on z than the click point.
        hitPosition.z -= 0.1f;
        Object.Instantiate(targetMouseHit, hitPosition, Quaternion.identity).OnHit(afterHitDelay);

        yield return new WaitForSeconds(afterHitDelay);
        Object.Destroy(hitRenderer.gameObject);

        // Removal goes through the spawner only after the delay, so the success marker shows
        // first.
        _mousePrecisionManager.basicSpawner.RemoveEntity(iGameObject);
    }

    public int CalculateReactionTime()
    {
        // Converts seconds to whole milliseconds, truncated: 0.7345 gives 734.
        return (int)(_reactionTimer * 1000f);
    }

    public void SetSize(float newRadius)
    {
        _maxRadius = newRadius;
        // The value becomes the full width and height the sprite reaches, and the collider ends at
        // half of it.
        _maxTargetSize = new Vector2(_maxRadius, _maxRadius);
    }

    public void SetColor(Color newColor)
    {
        _spriteRenderer.color = newColor;
    }

    public void SetTimeToReachMaxRadius(float newTime)
    {
        _timeToReachMaxRadius = newTime;
    }

    public void SetSprite(Sprite newSprite)
    {
        _spriteRenderer.sprite = newSprite;
    }

    public void SetTrapSprite()
    {
        SetSprite(trapSprite);
    }

    public override void OnClick(KeyAction key)
    {
        if (key == _interactKeyAction)
        {
            _targetSolver.AddSuccess(_targetType);
            // Stops further raycast hits on this circle; the hit animation still runs through
            // TargetHit.
            GetComponent<CircleCollider2D>().enabled = false;
        }
    }

    private void CalculatePrecision(Vector3 hitPosition)
    {
        hitPosition.z = 0;
        float distance = Vector3.Distance(_spriteRenderer.bounds.center, hitPosition);
        // Distance as a percent of the circle's half-width. A click 0.25 from the center of a
        // circle 1 wide gives 50, so precision is 50; a click at the center gives 100. Clicks past
        // the edge give negative precision, which the manager clamps.
        float num = distance / (_spriteRenderer.bounds.size.x / 2f) * 100f;
        _mousePrecisionManager.AddPrecisionHit((int)(100f - num));
    }

    public void SetManager(MousePrecisionManager newManager)
    {
        _mousePrecisionManager = newManager;
    }
}
