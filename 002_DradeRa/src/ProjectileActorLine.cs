/*
 * Draws a line between a projectile and its owner every frame. Point 0 sits at the projectile's
 * local offset and point 1 at the owner's hand offset, both converted to world space. Drawing
 * stops once the owner's transform is gone.
 */
using UnityEngine;

public class ProjectileActorLine : MonoBehaviour
{
    public LineRenderer line;
    public Vector3 handPos;
    public Vector3 projectilePos;

    Transform actor;
    Transform projectile;
    void Start()
    {
        projectile = transform;
        actor = GetComponent<Projectile>().CasteablePawnData.owner.transform;
    }

    void Update()
    {
        if (actor != null)
        {
            line.SetPosition(1, actor.TransformPoint(handPos));
            line.SetPosition(0, projectile.TransformPoint(projectilePos));
        }
    }
}
