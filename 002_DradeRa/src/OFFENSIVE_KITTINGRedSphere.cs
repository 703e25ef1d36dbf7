/*
 * A clickable target that wanders between random points on the screen, counts down its lifetime
 * and then fades out. Clicks lower its health only while a trigger overlap has set _canDestroy.
 * Reaching zero health reports one success to the target solver. The manager reads alpha and
 * CollidesWithPlayer to decide failures.
 */
using UnityEngine;


public class OFFENSIVE_KITTINGRedSphere : BaseTarget, IClickableTarget
{
    [SerializeField] private SpriteRenderer _spriteRenderer;

    private float _currentlifetime;
    private float _lifeThreshold;
    protected FloatProgression _speed;
    protected float _health;
    private bool _canDestroy;
    private bool _scored;
    private bool _collidesWithPlayer;
    private PlayerSphereWarmupMovement _playerOrb;
    private ITargetSolver _clickTargetSolver;
    public void initialize(ITargetSolver targetSolver, FloatProgression speed, float health, FloatProgression lifetime, PlayerSphereWarmupMovement playerOrb,bool isSurvival)
    {
        _clickTargetSolver = targetSolver;
        _speed = speed;
        _health = health;
        if (isSurvival)
        {
            // In survival the progression value acts as a rate: a value of 0.5 gives 2 seconds of
            // life and 4 gives 0.25 seconds.
            _currentlifetime = 1 / lifetime.GetValue();
        }
        else
        {
            _currentlifetime = lifetime.GetValue();
        }
        // Starting the destination at the current position makes the first Movement call pick a
        // random point.
        _destination = this.transform.position;
        _playerOrb = playerOrb;
    }

    protected override void Update()
    {
        Movement();
        _currentlifetime -= Time.deltaTime;
        if (_currentlifetime <= _lifeThreshold)
        {
            // The fade is per frame, not per second: from 1 it takes 250 frames, about 4.2 seconds
            // at 60 fps.
            alpha -= 0.004f;
            Color c = _spriteRenderer.color;
            _spriteRenderer.color =  new Color(c.r,c.g,c.b,alpha);
        }
        
    }
    
    protected void Movement()
    {
        // MoveTowards lands exactly on the destination, so this test is reached and a new point is
        // picked.
        if(this.transform.position != _destination)
        {
            // Speed is read every frame, so progression changes apply in the middle of a move.
            this.transform.position = Vector3.MoveTowards(this.transform.position, _destination, _speed.GetValue() * Time.deltaTime);
        }
        else
        {      
            _destination = GetRandomPosition();        
        }
    }

    private Vector3 GetRandomPosition()
    {
        var minX = Camera.main.ScreenToWorldPoint(new Vector2(0, 0)).x;
        var maxX = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0)).x;
        var minY = Camera.main.ScreenToWorldPoint(new Vector2(0, 0)).y;
        var maxY = Camera.main.ScreenToWorldPoint(new Vector2(0, Screen.height)).y;
        var y = UnityEngine.Random.Range(minY, maxY);
        // x and y span the screen edges as the main camera sees them, and z is fixed at -1.
        return new Vector3(UnityEngine.Random.Range(minX, maxX), y , -1);
    }
    
    public bool CanDestroy()
    {
        return _canDestroy;
    }

    public bool CollidesWithPlayer()
    {
        return _collidesWithPlayer;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Any trigger entering sets it and any trigger leaving clears it, so with two overlaps one
        // exit clears it while the other collider still overlaps.
        _canDestroy = true;
        if (collision.gameObject == _playerOrb.gameObject)
        {
            // Never reset, so once the player orb has touched the target it stays flagged.
            _collidesWithPlayer = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        _canDestroy = false;
    }

    public void OnClick(KeyAction key = KeyAction.none)
    {
        if (CanDestroy())
        {
            // Only the first click that brings health to zero or below calls AddSuccess.
            _health--;
            if (_health <= 0 && !_scored)
            {
                _scored = true;
                _clickTargetSolver.AddSuccess(_targetType);
            }
        }
    }

    private Vector3 _destination = Vector3.zero;
    public float alpha = 1f;
}
