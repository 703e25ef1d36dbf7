/*
 * Draws the safe zone as a single quad mesh that follows the corners
 * WaveUtilities.GetSafeZoneBounds reports for boxProvider's settings. Start prepares the mesh in
 * any mode. In play mode only, it also builds the WaveUtilities from the scene's WaveController
 * spawners, and it disables the component if the provider or the controller is missing. Each
 * LateUpdate moves the four vertices toward the new corners, snapping on the first frame and
 * easing afterwards.
 */
using UnityEngine;

public class LaneZoneVisualizer : MonoBehaviour
{
    [Header("Box Reference")]
    [Tooltip("Reference to the OrientedBoxProvider that manages the box bounds.")]
    public OrientedBoxProvider boxProvider;

    [Header("Position")]
    [Tooltip("Vertical offset to lift the visualization above the ground (prevents clipping).")]
    public float yOffset = 1f;

    [Tooltip("Units per second used when interpolating quad corners to the target bounds.")]
    [Header("Smoothing")]
    public float lerpSpeed = 10f;

    private WaveUtilities _wave;
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private Mesh _mesh;
    /// <summary>
    /// Stays false until the first play-mode update, so the quad starts on the real corners instead
    /// of easing out from the origin.
    /// </summary>
    private bool _initializedVerts;

    private readonly Vector3[] _currentVerts = new Vector3[4];
    private readonly Vector3[] _targetVerts = new Vector3[4];
    private readonly Vector2[] _uvs = new Vector2[]
    {
        new Vector2(0f, 1f),
        new Vector2(1f, 1f),
        new Vector2(1f, 0f),
        new Vector2(0f, 0f)
    };
    /// <summary>
    /// Two triangles, A-B-C and A-C-D, cover the quad, so the corners must arrive in order around
    /// its edge.
    /// </summary>
    private readonly int[] _tris = new int[] { 0, 1, 2, 0, 2, 3 };

    private void Start()
    {
        _meshFilter = GetComponent<MeshFilter>();
        if (!_meshFilter)
            _meshFilter = gameObject.AddComponent<MeshFilter>();

        _meshRenderer = GetComponent<MeshRenderer>();
        if (!_meshRenderer)
            _meshRenderer = gameObject.AddComponent<MeshRenderer>();

        if (!_mesh)
        {
            _mesh = new Mesh { name = "SafeZoneQuad" };
            // Marks the vertex buffer as one that is rewritten often, as it is on every update.
            _mesh.MarkDynamic();
        }

        _meshFilter.sharedMesh = _mesh;
        // Vertices are assigned before triangles because Unity rejects indices beyond the current
        // vertex count. All four vertices sit at zero until the first update.
        _mesh.Clear();
        _mesh.vertices = _currentVerts;
        _mesh.uv = _uvs;
        _mesh.triangles = _tris;
        _mesh.RecalculateNormals();
        _mesh.RecalculateBounds();
        _initializedVerts = false;

        if (Application.isPlaying)
        {
            if (!boxProvider)
            {
                Debug.LogError("LaneZoneVisualizer on " + gameObject.name + ": No OrientedBoxProvider assigned!");
                enabled = false;
                return;
            }

            WaveController waveController = FindObjectOfType<WaveController>();
            if (!waveController)
            {
                Debug.LogError("LaneZoneVisualizer: WaveController not found.");
                enabled = false;
                return;
            }

            _wave = new WaveUtilities(new MinionSpawner[] { waveController.AllySpawner, waveController.EnemySpawner });
        }
    }

    private void LateUpdate()
    {
        // _wave stays null outside play mode or after a failed Start, which keeps the update from
        // running.
        if (!Application.isPlaying || _wave == null)
            return;

        UpdateQuadLerped(Time.deltaTime);
    }

    private void UpdateQuadLerped(float dt)
    {
        Vector3 cornerA, cornerB, cornerC, cornerD;
        _wave.GetSafeZoneBounds(boxProvider.side, boxProvider.width, boxProvider.height, boxProvider.offset, out cornerA, out cornerB, out cornerC, out cornerD);

        Vector3 lift = Vector3.up * yOffset;
        _targetVerts[0] = cornerA + lift;
        _targetVerts[1] = cornerB + lift;
        _targetVerts[2] = cornerC + lift;
        _targetVerts[3] = cornerD + lift;

        if (!_initializedVerts)
        {
            _currentVerts[0] = _targetVerts[0];
            _currentVerts[1] = _targetVerts[1];
            _currentVerts[2] = _targetVerts[2];
            _currentVerts[3] = _targetVerts[3];
            _initializedVerts = true;
            _mesh.vertices = _currentVerts;
            _mesh.RecalculateBounds();
            return;
        }

        // Each frame covers fraction t of the remaining gap. With lerpSpeed 10 at 60 fps, t ≈
        // 0.17; any frame of 0.1 s or longer snaps fully.
        float t = Mathf.Clamp01(lerpSpeed * dt);
        for (int i = 0; i < 4; i++)
            _currentVerts[i] = Vector3.Lerp(_currentVerts[i], _targetVerts[i], t);

        _mesh.vertices = _currentVerts;
        _mesh.RecalculateBounds();
    }
}
