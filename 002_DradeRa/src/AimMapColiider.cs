/*
 * Pushes a colliding body away when it hits this object, with one rule for a box collider and
 * another for a circle collider. The shape test is on collision.otherCollider, the collider that
 * belongs to this object in a 2D collision callback. Each rule reflects the collision's relative
 * velocity about a chosen normal and applies the result to the other body as a force.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class AimMapColiider : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // GetType() equality matches only the exact collider type, so a subclass of either
        // collider type falls through both branches and gets no push.
        if (collision.otherCollider.GetType() == typeof(BoxCollider2D))
        {
            // These are the points on this box that lie nearest to its position shifted up-right
            // and down-left by the box's full size, which in practice are its upper and lower
            // corners.
            var contactTop = collision.otherCollider.ClosestPoint(gameObject.transform.position +
                collision.otherCollider.bounds.size);

            var contactBottom = collision.otherCollider.ClosestPoint(gameObject.transform.position -
                collision.otherCollider.bounds.size);

            // close top
            if (collision.collider.transform.position.y < contactTop.y)
            {
                // A body whose centre is below the upper point takes this branch first, so the
                // lower test below only runs for bodies at or above it.
                Vector3 reflect = Vector3.Reflect(collision.relativeVelocity, new Vector3(-1, 0, 0));
                collision.rigidbody.AddForce(reflect * 5);
            }
            // close bottom
            else if (collision.collider.transform.position.y > contactBottom.y)
            {
                Vector3 reflect = Vector3.Reflect(collision.relativeVelocity, new Vector3(0, 1, 0));
                collision.rigidbody.AddForce(reflect * 5);
            }
        }
        else if (collision.otherCollider.GetType() == typeof(CircleCollider2D))
        {
            // This point is offset from this object's position by half the circle's bounds on each
            // axis.
            Vector3 topBorderCirclePoint = new Vector3(
                gameObject.transform.position.x + collision.otherCollider.bounds.size.x / 2,
                gameObject.transform.position.y + collision.otherCollider.bounds.size.y / 2,
                0
            );

            // InverseLerp against the screen size in pixels maps the point into 0..1 and clamps
            // values outside that range.
            topBorderCirclePoint.x = Mathf.InverseLerp(0, Screen.width, topBorderCirclePoint.x);
            topBorderCirclePoint.y = Mathf.InverseLerp(0, Screen.height, topBorderCirclePoint.y);

            Vector3 normal = collision.gameObject.transform.position - topBorderCirclePoint;

            Vector3 reflect = Vector3.Reflect(collision.relativeVelocity, normal);

            // Unlike the box branch, this force is not scaled.
            collision.rigidbody.AddForce(reflect);
        }

    }
}
