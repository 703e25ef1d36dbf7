/*
 * On first use of the class, loads every GameObject under the Resources folder Obstacles into a
 * name-keyed map, then spawns copies on request, each passed through
 * TerrainObstacleCollider.AttachToObstacles. Lookups are by exact prefab name or by a name built
 * from lane, side and an optional suffix. The positioned overloads spawn at the origin first and
 * then move the result.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MobaMapObstaclesManager
{
    private static Dictionary<string, GameObject> _obstaclesList;

    static MobaMapObstaclesManager()
    {
        _obstaclesList = new();
        GameObject[] loadedObstaclePrefabs = Resources.LoadAll<GameObject>("Obstacles");
        foreach (var prefab in loadedObstaclePrefabs)
        {
            // Dictionary.Add throws on a repeated key, so two prefabs with the same name under
            // Obstacles make the static constructor throw.
            _obstaclesList.Add(prefab.name, prefab);
        }
    }

    public static GameObject InstantiateObstacle(string prefabName)
    {
        // A missing name logs an error and returns null instead of throwing.
        if (!_obstaclesList.ContainsKey(prefabName))
        {
            Debug.LogError("No Obstacle Prefab with this name: " + prefabName);
            return null;
        }
        return Spawn(_obstaclesList[prefabName]);
    }

    private static GameObject Spawn(GameObject prefab)
    {
        var obstacle = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        TerrainObstacleCollider.AttachToObstacles(obstacle);
        return obstacle;
    }

    public static GameObject InstantiateObstacle(Lane lane, MapSide side, string customExtension = "")
    {
        var baseName = $"Obstacle{customExtension}";
        // None contributes an empty string, so an unset lane or side drops out of the candidate
        // names.
        var side_string = (side == MapSide.None) ? "" : side.ToString();
        var lane_string = (lane == Lane.None) ? "" : lane.ToString();

        // Fallback logic: try specific name, then without the side suffix, then the base name.
        var candidateNames = new List<string>
            {
                baseName + lane_string + side_string,
                baseName + lane_string,
                baseName,
            };

        // With Lane.Top, MapSide.None and no extension, the candidates are ObstacleTop,
        // ObstacleTop and Obstacle, and the first name present in the map wins.
        string matchedName = null;
        foreach (var candidate in candidateNames)
        {
            if (_obstaclesList.ContainsKey(candidate))
            {
                matchedName = candidate;
                break;
            }
        }

        if (matchedName == null)
        {
            Debug.LogError($"No Obstacle Prefab found matching base '{baseName}' for {lane}/{side}");
            return null;
        }

        return Spawn(_obstaclesList[matchedName]);
    }

    public static GameObject InstantiateObstacle(string prefabName, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        GameObject obstacle = InstantiateObstacle(prefabName);
        if (obstacle == null)
        {
            return null;
        }
        obstacle.transform.position = pos;
        obstacle.transform.rotation = rot;
        // SetParent keeps world position by default, so the pose set just above survives
        // parenting.
        obstacle.transform.SetParent(parent);
        return obstacle;
    }

    public static GameObject InstantiateObstacle(Lane lane, MapSide side, Vector3 pos, Quaternion rot, string customExtension = "")
    {
        GameObject obstacle = InstantiateObstacle(lane, side, customExtension);
        if (obstacle == null)
        {
            return null;
        }
        // Unlike the name-based overload, this one leaves the obstacle unparented.
        obstacle.transform.position = pos;
        obstacle.transform.rotation = rot;
        return obstacle;
    }
}
