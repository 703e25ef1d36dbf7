/*
 * Keeps an OrientedBox2D in step with the safe-zone corners that WaveUtilities computes for this
 * object's side, width, height and offset. The box is created in Awake, so readers of Box get an
 * object from the start. Once Start has found the WaveController, LateUpdate refreshes the box's
 * center, half extents and rotation on each play-mode frame.
 */
using UnityEngine;

public class OrientedBoxProvider : MonoBehaviour
{
    public float offset;
    public WaveUtilities.MinionSide side = WaveUtilities.MinionSide.Ally;
    public float width = 8f;
    public float height = 12f;

    private WaveUtilities _wave;
    private OrientedBox2D _box;

    public OrientedBox2D Box => _box;

    private void Awake()
    {
        _box = new OrientedBox2D();
    }

    private void Start()
    {
        if (Application.isPlaying)
        {
            WaveController waveController = FindObjectOfType<WaveController>();
            if (!waveController)
            {
                Debug.LogError("OrientedBoxProvider on " + gameObject.name + ": WaveController not found.");
                enabled = false;
                return;
            }

            _wave = new WaveUtilities(new MinionSpawner[] { waveController.AllySpawner, waveController.EnemySpawner });
        }
    }

    private void LateUpdate()
    {
        if (!Application.isPlaying || _wave == null)
            return;

        UpdateBox();
    }

    private void UpdateBox()
    {
        Vector3 cornerA, cornerB, cornerC, cornerD;
        _wave.GetSafeZoneBounds(side, width, height, offset, out cornerA, out cornerB, out cornerC, out cornerD);

        // The center is the midpoint of diagonal corners A and C, taken in the XZ plane.
        Vector2 center = new Vector2((cornerA.x + cornerC.x) * 0.5f, (cornerA.z + cornerC.z) * 0.5f);
        Vector2 edge = new Vector2(cornerB.x - cornerA.x, cornerB.z - cornerA.z);
        // The rotation is the angle, in degrees, of the A-to-B edge about the vertical axis. The
        // half extents come from width and height, not from the corners.
        float angle = Mathf.Atan2(edge.y, edge.x) * Mathf.Rad2Deg;

        _box.Center = center;
        _box.HalfExtents = new Vector2(width * 0.5f, height * 0.5f);
        _box.Rotation = angle;
    }
}
