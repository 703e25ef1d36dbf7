/*
 * Spawns obstacle prefabs assigned in the Inspector: either a generic one at a given pose, or one
 * lane prefab chosen by lane and by blue or red side and parented under this object. Every
 * instance passes through TerrainObstacleCollider.AttachToObstacles, which adds that component to
 * each NavMeshObstacle under it that lacks one.
 */
using UnityEngine;

public class MobaMapObstaclesManagerTwoSided : MonoBehaviour 
{
    [SerializeField] GameObject _obstaclePrefab;

    [Space(10)]

    [SerializeField] GameObject _obstacleBotLaneBluePrefab;
    [SerializeField] GameObject _obstacleMidLaneBluePrefab;
    [SerializeField] GameObject _obstacleTopLaneBluePrefab;

    [SerializeField] GameObject _obstacleBotLaneRedPrefab;
    [SerializeField] GameObject _obstacleMidLaneRedPrefab;
    [SerializeField] GameObject _obstacleTopLaneRedPrefab;

    public void InstantiateObstacle(Vector3 position, Quaternion rotation)
    {
        // This instance is not parented, unlike the lane obstacles below.
        TerrainObstacleCollider.AttachToObstacles(Instantiate(_obstaclePrefab, position, rotation));
    }

    public void InstantiateLaneObstacles(Lane lane, bool isBlueSide)
    {
        // isBlueSide selects which set of three lane prefabs is used; any lane other than Top, Mid
        // or Bot only logs an error and spawns nothing.
        if (isBlueSide)
        {
            switch (lane)
            {
                case Lane.Top:
                    // Instantiate with only a parent applies the prefab's own position and
                    // rotation relative to this object's transform.
                    TerrainObstacleCollider.AttachToObstacles(Instantiate(_obstacleTopLaneBluePrefab, transform));
                    break;
                case Lane.Mid:
                    TerrainObstacleCollider.AttachToObstacles(Instantiate(_obstacleMidLaneBluePrefab, transform));
                    break;
                case Lane.Bot:
                    TerrainObstacleCollider.AttachToObstacles(Instantiate(_obstacleBotLaneBluePrefab, transform));
                    break;
                default:
                    Debug.LogError($">>> Undefined {lane} obstacles");
                    break;
            }
        }
        else
        {
            switch (lane)
            {
                case Lane.Top:
                    TerrainObstacleCollider.AttachToObstacles(Instantiate(_obstacleTopLaneRedPrefab, transform));
                    break;
                case Lane.Mid:
                    TerrainObstacleCollider.AttachToObstacles(Instantiate(_obstacleMidLaneRedPrefab, transform));
                    break;
                case Lane.Bot:
                    TerrainObstacleCollider.AttachToObstacles(Instantiate(_obstacleBotLaneRedPrefab, transform));
                    break;
                default:
                    Debug.LogError($">>> Undefined {lane} obstacles");
                    break;
            }
        }
    }
}
