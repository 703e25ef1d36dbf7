/*
 * A physics obstacle for the dodge minigame, launched and parked by the minigame; a collision
 * counts a failure and sends it back to a start slot. Its dodged flag, shared with the minigame,
 * marks whether the current fall can still score.
 */
using UnityEngine;

public class AimMapObstacle : MonoBehaviour
{
    private AimMapWarmUpManager _aimMapWarmUpManager;

    private Rigidbody2D _rigidBody;
    private CircleCollider2D _collider;

    public bool dodged = true;

    private void Awake()
    {
        _rigidBody = GetComponent<Rigidbody2D>();
        _collider = GetComponent<CircleCollider2D>();
    }

    public void ResetVelocity(float velocityMult)
    {
        // A larger multiplier gives a smaller downward push, e.g. a 1080-pixel screen with 2
        // pushes with 540.
        _rigidBody.AddForce(new Vector3(0, -Screen.height / velocityMult, 0));    
    }

    public void SetVelocityZero()
    {
        _rigidBody.velocity = Vector2.zero;
    }

    public void DisableCollider()
    {
        _collider.enabled = false;
    }

    public void EnableCollider()
    {
        _collider.enabled = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        dodged = false;
        _aimMapWarmUpManager.minigameManager.RepositionObstacle();
        _aimMapWarmUpManager.AddFailure(ETargetTypes.Minigame, EFailureType.Hit);
    }

    public void SetManager(AimMapWarmUpManager manager)
    {
        _aimMapWarmUpManager = manager;
    }
}
