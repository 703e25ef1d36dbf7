/*
 * Converts "not walkable" mesh hierarchies into invisible colliders and switches which
 * playable-area objects are active for a microgame. Awake publishes the component through the
 * static Instance and converts and activates the full-map blocking hierarchy. SetNavMesh then
 * turns off all three area objects and the circle and square blockers, and turns back on the ones
 * for the chosen area. The full-map blocker is never switched off by SetNavMesh, so it stays
 * active under every area.
 */
using UnityEngine;

public class MicrogameEnvironmentSetter : MonoBehaviour
{
    public enum PlayableArea
    {
        FULL_MAP,
        MID_CIRCLE,
        MID_SQUARE,
        NONE
    }

    /// <summary>
    /// Holds whichever component ran Awake last, and is null before any Awake; other scripts reach
    /// the setter through it.
    /// </summary>
    public static MicrogameEnvironmentSetter Instance;

    [SerializeField] private GameObject _fullMap;
    [SerializeField] private GameObject _midCircle;
    [SerializeField] private GameObject _midSquare;
    [SerializeField] private GameObject _bushes;

    [SerializeField] [Space(10)] private GameObject _fullMapNotWalkable;
    [SerializeField] private GameObject _midCircleNotWalkable;
    [SerializeField] private GameObject _midSquareNotWalkable;

    void Awake()
    {
        Instance = this;

        EnableTerrainColliders(_fullMapNotWalkable);
    }

    public void SetNavMesh(PlayableArea playableArea)
    {
        if(_fullMap != null)
            _fullMap.SetActive(false);
        if(_midCircle != null)
            _midCircle.SetActive(false);
        if(_midSquare != null)
            _midSquare.SetActive(false);
        
        if(_midCircleNotWalkable != null)
            _midCircleNotWalkable.SetActive(false);
        if(_midSquareNotWalkable != null)
            _midSquareNotWalkable.SetActive(false);

        // NONE matches no case, so every area object and the circle and square blockers stay off;
        // FULL_MAP needs no blocker of its own because the full-map blocker is already active.
        switch (playableArea)
        {
            case PlayableArea.FULL_MAP:
                if (_fullMap != null)
                    _fullMap.SetActive(true);
                break;
            case PlayableArea.MID_CIRCLE:
                if (_midCircle != null)
                    _midCircle.SetActive(true);
                EnableTerrainColliders(_midCircleNotWalkable);
                break;
            case PlayableArea.MID_SQUARE:
                if (_midSquare != null)
                    _midSquare.SetActive(true);
                EnableTerrainColliders(_midSquareNotWalkable);
                break;
        }
    }

    private void EnableTerrainColliders(GameObject notWalkable)
    {
        if (notWalkable == null)
            return;

        // The true argument includes inactive children, so meshes under disabled objects get
        // colliders as well.
        foreach (var meshFilter in notWalkable.GetComponentsInChildren<MeshFilter>(true))
        {
            if (meshFilter.TryGetComponent(out MeshRenderer meshRenderer))
            {
                // The renderer is hidden so the blocker collides without being drawn.
                meshRenderer.enabled = false;
            }

            meshFilter.gameObject.layer = TerrainObstacleCollider.Layer;

            // An existing MeshCollider is kept, so converting the same hierarchy again adds no
            // second collider; a new one is given the filter's shared mesh.
            if (!meshFilter.TryGetComponent(out MeshCollider meshCollider))
            {
                meshCollider = meshFilter.gameObject.AddComponent<MeshCollider>();
                meshCollider.sharedMesh = meshFilter.sharedMesh;
            }
        }

        notWalkable.SetActive(true);
    }

    public void DisableBushes()
    {
        _bushes.SetActive(false);
    }
}
