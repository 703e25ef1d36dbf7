/*
 * Spawns lane tower defenders at hard-coded positions. An id picks one entry of the lane's table;
 * ally-field positions are used as stored, while enemy-field ones are mirrored and given a fixed
 * yaw per lane. isAlly chooses the friend or enemy prefab independently of the field, and the
 * spawned object's TowerController is returned.
 */
using UnityEngine;

public class MobaMapTowersManager : MonoBehaviour
{
    [Header("Tower Defender")]
    [SerializeField] public GameObject defenderFriendPrefab;
    public GameObject defenderEnemyPrefab;

    private Vector3[] _defenderNexusPositions =
    new Vector3[]
    {
            new Vector3(-85f, 0f, -92f),
            new Vector3(-92f, 0f, -85f),
    };
    private Vector3[] _defenderTopLanePositions =
    new Vector3[]
    {
            new Vector3(100f,  0f,  50f),
            new Vector3(-95f,  0f,  -8f),
            new Vector3(-105f, 0f,  50f),
    };
    private Vector3[] _defenderMidLanePositions =
    new Vector3[]
    {
            new Vector3(-65.58f, 0f, -60.58f),
            new Vector3(-38f, 0f, -44f),
            new Vector3(-25f, 0f, -18f),
    };
    private Vector3[] _defenderBotLanePositions =
    new Vector3[]
    {
            new Vector3(-50, 0f, -100f),
            new Vector3(-8, 0f, -95f),
            new Vector3(50, 0f, -105f),
    };

    public TowerController InstantiateDefenderNexus(bool isAllyField, int id)
    {
        throw new System.Exception("InstantiateDefenderNexus not implemented.");
    }

    public TowerController InstantiateDefenderLane(bool isAlly, bool isAllyField, Lane lane, int id)
    {
        Vector3 spawnPosition;
        Vector3 spawnOrientation = new Vector3();

        // Only ids 1 and 2 are accepted; 0, negatives and anything from 3 up log an error and
        // return null.
        if (id > 0 && id < 3)
        {
            switch (lane)
            {
                case Lane.Top:
                    spawnPosition = _defenderTopLanePositions[id];
                    break;
                case Lane.Mid:
                    spawnPosition = _defenderMidLanePositions[id];
                    // On the ally field, Mid towers face yaw 45 and Bot towers 90, while Top keeps
                    // 0.
                    spawnOrientation.y += 45f;
                    break;
                case Lane.Bot:
                    spawnPosition = _defenderBotLanePositions[id];
                    spawnOrientation.y += 90f;
                    break;
                default:
                    Debug.LogError($">>> Undefined {lane} in tower map");
                    return null;
            }
        }
        else
        {
            Debug.LogError($">>> Tower defender lane id = {id}: out of range");
            return null;
        }

        if (!isAllyField)
        {
            spawnOrientation.y += 90f;
            switch (lane)
            {
                case Lane.Top:
                    // Top and Bot mirror across the line x = -z by swapping and negating, so ally
                    // Top id 1 at (-95, 0, -8) becomes (8, 0, 95).
                    spawnPosition = new Vector3(-spawnPosition.z, spawnPosition.y, -spawnPosition.x);
                    spawnOrientation.y = 270f;
                    break;
                case Lane.Mid:
                    // Mid mirrors through the origin, so id 2 at (-25, 0, -18) becomes (25, 0,
                    // 18).
                    spawnPosition = -spawnPosition;
                    spawnOrientation.y = 225f;
                    break;
                case Lane.Bot:
                    spawnPosition = new Vector3(-spawnPosition.z, spawnPosition.y, -spawnPosition.x);
                    spawnOrientation.y = 180f;
                    break;
            }

        }

        var tower = Instantiate(isAlly ? defenderFriendPrefab : defenderEnemyPrefab, spawnPosition, Quaternion.Euler(spawnOrientation));
        // GetComponent returns null if the chosen prefab has no TowerController.
        return tower.GetComponent<TowerController>();
    }
}
