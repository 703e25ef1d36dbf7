/*
 * Projectile that flies at a set speed along its aim and damages the first warm-up target it
 * touches, then destroys itself.
 */
using UnityEngine;

public class SmiteWarmUpProjectile : MonoBehaviour
{
    private SpriteRenderer _sprite;
    private Rigidbody2D _rigidBody;
    private int _damage;
    private void Awake()
    {
        _sprite = GetComponentInChildren<SpriteRenderer>();
        _rigidBody = GetComponent<Rigidbody2D>();
    }

    public void InitializeShoot(Vector3 direction, float speed, float size, int damage, Color color)
    {
        transform.localScale = new Vector3(size, size, size);
        // Normalizing makes speed independent of the distance between ally and target.
        _rigidBody.velocity = direction.normalized * speed;
        _sprite.color = color;
        _damage = damage;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Other colliders are ignored, and the projectile keeps flying.
        if (other.gameObject.TryGetComponent<SmiteWarmUpTarget>(out var target))
        {
            target.TakeDamage(_damage);
            Destroy(gameObject);
        }
    }
}
