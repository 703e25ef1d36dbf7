/*
 * An enemy sphere that moves straight at its target each frame and loses one health per click,
 * shrinking and fading toward finalColor. It reports to the manager: success when health reaches
 * zero, failure when it touches an object tagged Player.
 */
using UnityEngine;

public class EnemySphereKitingWarmUp : BaseTarget, IClickableTarget
{
    [SerializeField] private Color initialColor;
    [SerializeField] private Color finalColor;
    private GameObject _target;
    [SerializeField] private SpriteRenderer spriteRenderer;
    private float _speed;
    private float _health;
    private float _maxHealth;
    public float timeAlive;
    private DefensiveKitingWarmUpManager _manager;

    private float _maxSize = 0.3f;
    private float _minSize = 0.15f;
    public float currentSize
    {
        // Size scales linearly with remaining health; with the default 0.15 to 0.3 range and 2 of
        // 3 health left, the size is 0.15 + 0.667 × 0.15 ≈ 0.25.
        get { return Mathf.Lerp(_minSize, _maxSize, _health / _maxHealth); }
    }

    public Delegates.VoidVoidDelegate OnSucces;
    public Delegates.VoidVoidDelegate OnFailure;

    protected override void Update()
    {
        Movement();

        timeAlive += Time.deltaTime;
    }

    public void Initialize(float minSpeed, float maxSpeed, float minSize, float maxSize, float health, GameObject target, DefensiveKitingWarmUpManager manager)
    {
        // The float overload of Random.Range is used, so each sphere keeps one speed between
        // minSpeed and maxSpeed inclusive.
        _speed = Random.Range(minSpeed, maxSpeed);
        _maxHealth = health;
        _health = _maxHealth;
        this._target = target;
        this._manager = manager;
        this._maxSize = maxSize;
        this._minSize = minSize;

        spriteRenderer.color = initialColor;
        transform.localScale = new Vector3(_maxSize, _maxSize, _maxSize);
    }

    private void Movement()
    {
        // MoveTowards never overshoots, so the sphere covers at most _speed units per second and
        // stops exactly on the target's position.
        transform.position = Vector3.MoveTowards(transform.position, _target.transform.position, _speed * Time.deltaTime);
    }
    /// <summary>
    /// parameter not used
    /// </summary>
    /// <param name="key">not used</param>
    public void OnClick(KeyAction key = KeyAction.none)
    {
        _health--;
        // Colour runs from initialColor at full health to finalColor at zero.
        spriteRenderer.color = Color.Lerp(finalColor, initialColor, _health / _maxHealth);
        transform.localScale = new Vector3(currentSize, currentSize, currentSize);

        if (_health <= 0)
        {
            _manager.onSuccess(this.gameObject);
            CanvasUIElementsSpawner.instance.InstantiateGold(35, this.transform.position);
        }
    }

    public bool IsAlive()
    {
        return _health > 0;
    }

    public void TakeDamage(float dmg)
    {
        // Health is floored at zero and never raised, since the current health is the upper bound,
        // so 2 health and 5 damage give 0; colour, scale and the manager are left as they are.
        _health = Mathf.Clamp(_health - dmg, 0, _health);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            _manager.onFailure(this.gameObject);
        }
    }

    public override void ToDestroy()
    {
        // The player's attack drops this sphere as its target before the base teardown runs.
        _manager.playerAttack.TargetDied(this);

        base.ToDestroy();
    }
}
