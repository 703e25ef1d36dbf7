using UnityEngine;
using UnityEngine.AI;

// Gives a NavMeshObstacle a real `BoxCollider`/`CapsuleCollider` twin (trigger-only: no rigidbody,
// so units never physically bump it; its NavMeshObstacle still does the actual navmesh carving) so raycasts hit it.
//
// The layer is assigned in Awake, at instantiation. Instances are created both by MobaMapObstaclesManager
// and by MobaMapObstaclesManagerTwoSided, so either route gets a layer.
[RequireComponent(typeof(NavMeshObstacle))]
public class TerrainObstacleCollider : MonoBehaviour
{
    private const string LAYER_NAME = "TerrainWall";

    private static int _layer = -1;

    /// <summary>
    /// Resolved by name once and cached; NameToLayer returns -1 for an unknown layer, so the lookup
    /// repeats while the layer is missing.
    /// </summary>
    public static int Layer
    {
        get
        {
            if (_layer < 0)
            {
                _layer = LayerMask.NameToLayer(LAYER_NAME);
            }
            return _layer;
        }
    }

    /// <summary>
    /// Assumes the layer exists; with -1 the shift gives a mask for layer 31.
    /// </summary>
    public static int TerrainLayerMask => 1 << Layer;

    /// <summary>Attaches this collider to every <seealso cref="NavMeshObstacle"/> under root that doesn't have one.</summary>
    public static void AttachToObstacles(GameObject root)
    {
        if (!root)
        {
            return;
        }
        // Includes inactive children; objects that already have this component are skipped so a
        // second call doesn't add duplicate colliders.
        var navMeshObstacles = root.GetComponentsInChildren<NavMeshObstacle>(true);
        foreach (var navMeshObstacle in navMeshObstacles)
        {
            if (!navMeshObstacle.GetComponent<TerrainObstacleCollider>())
            {
                navMeshObstacle.gameObject.AddComponent<TerrainObstacleCollider>();
            }
        }
    }

    private void Awake()
    {
        var navMeshObstacle = GetComponent<NavMeshObstacle>();

        // Assign the layer first, before any collider is added below.
        gameObject.layer = Layer;

        if (navMeshObstacle.shape == NavMeshObstacleShape.Box)
        {
            // Centre and size copy the obstacle's values, both in the object's local space.
            var boxCollider = gameObject.AddComponent<BoxCollider>();
            boxCollider.center = navMeshObstacle.center;
            boxCollider.size = navMeshObstacle.size;
            boxCollider.isTrigger = true; // no physical body

            return;
        }

        // Any shape other than Box gets a capsule.
        var capsuleCollider = gameObject.AddComponent<CapsuleCollider>();
        capsuleCollider.center = navMeshObstacle.center;
        capsuleCollider.radius = navMeshObstacle.radius;
        capsuleCollider.height = navMeshObstacle.height;
        capsuleCollider.isTrigger = true; // no physical body
    }
}
