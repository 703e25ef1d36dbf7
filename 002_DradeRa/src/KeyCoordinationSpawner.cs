/*
 * Builds the pool of spheres the player must hit and, once KeyRainManager has initialized it,
 * spawns them on a coroutine at random edge positions. Awake adds one entry for the move-click
 * action and one for each key-coordination action whose saved flag is set. Each entry pairs the
 * action with its UI key label, its group and that group's color. Initialize loads rates, group
 * weights and sphere settings from a level asset and sizes the collection area. SpawnFigures
 * starts the loop that picks, places and registers each sphere, then waits for a delay taken from
 * the spawn rate; StopSpawnFigures ends it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KeyCoordinationSpawner : MonoBehaviour
{
    [SerializeField] private GameObject _sphereQuadPrefab;
    [SerializeField] private KeyRainColorsForActionGroupsSO _sphereColors;
    [SerializeField] private KeyRainKeyActionGroupsSO _groupActions;

    /// <summary>
    /// Manager that receives every spawned sphere and is passed on to each one; set only by
    /// Initialize.
    /// </summary>
    private KeyRainManager _warmUpManager;

    /// <summary>
    /// Candidate spheres; the move-click entry is added first in Awake, so index 0 is the fallback
    /// used by GetRandomSphereInfoFromGroupID.
    /// </summary>
    private List<SphereInfo> _spheresInfo = new List<SphereInfo>();

    /// <summary>
    /// Loop guard for SpawnFiguresRoutine: spawning continues while this stays above 2, and
    /// StopSpawnFigures sets it to 0.
    /// </summary>
    private int _timeSerie = 60;
    private Coroutine _spawnRoutine;


    private FloatLogaritmic keyPercentage;
    private FloatLogaritmic _spawnsPerSecond;
    private float _linesDistance;
    private float _cameraWidth;
    private WU0SphereBaseDefinition _sphereProperties;
    /// <summary>
    /// Relative weight of each action group, read by GetRandomActionGroupToSpawn to pick the group
    /// that the next non-click sphere comes from.
    /// </summary>
    private Dictionary<KeyRainActionGroup, FloatLogaritmic> _keyGroupsProbabilities = new Dictionary<KeyRainActionGroup, FloatLogaritmic>();

    public enum KeyRainSpawnPoint
    {
        TopLeft,
        TopRight,
        SideLeft,
        SideRight
    }

    private enum SpawnSide
    {
        Top,
        Side,
    }

    private void Awake()
    {
        // Added before the flagged actions so that the move-click entry sits at index 0 of
        // _spheresInfo.
        AddMouseClickSphereToList();

        Dictionary<KeyAction, bool> availableKeyCoordinationActions = KeyCoordinationKeySpawns.GetKeyCoordinationActionsListFromSavedFlags();
        foreach (var availableAction in availableKeyCoordinationActions)
        {
            // Only actions whose saved flag is true become spheres; the rest are skipped.
            if (availableAction.Value)
            {
                KeyAction action = availableAction.Key;
                string actionCharacter = null;
                actionCharacter = KeyMapHelperUI.GetKeyAvailableActionUI(action, true, true);
                SphereInfo sphereInfo = new SphereInfo
                {
                    keyAction = action,
                    character = actionCharacter,
                    color = GetColor(action),
                    group = GetKeyRainActionGroup(action)
                };
                _spheresInfo.Add(sphereInfo);
                Debug.Log($">>>Adding sphere: Action: {action}.");
            }
        }

        // Full visible width in world units of the orthographic main camera; for example, aspect
        // 16/9 with size 5 gives about 17.78. Spawn positions and the collection area are based on
        // it.
        _cameraWidth = Camera.main.aspect * 2f * Camera.main.orthographicSize;
    }
    private void AddMouseClickSphereToList()
    {
        string actionCharacter = "";
        actionCharacter = KeyMapHelperUI.GetKeyAvailableActionUI(KeyAction.evtPlayerMoveClick, true, true);
        SphereInfo sphereInfo = new SphereInfo
        {
            keyAction = KeyAction.evtPlayerMoveClick,
            character = actionCharacter,
            color = GetColor(KeyAction.evtPlayerMoveClick),
            group = GetKeyRainActionGroup(KeyAction.evtPlayerMoveClick)
        };
        _spheresInfo.Add(sphereInfo);
    }

    private KeyRainActionGroup GetKeyRainActionGroup(KeyAction keyAction)
    {
        return _groupActions.GetKeyRainActionGroupByKeyAction(keyAction);
    }

    /// <summary>
    /// Relies on Awake having run, since it reports _spheresInfo.Count to the manager and scales
    /// the collection area by _cameraWidth.
    /// </summary>
    public void Initialize(KeyRainManager keyRainManager, KeyRainWarmUpSO levelSO)
    {
        _warmUpManager = keyRainManager;
        _warmUpManager.SetNumberKeys(_spheresInfo.Count);
        // The timed-level asset holds plain numbers, so the key percentage and frequency are
        // wrapped in FloatLogaritmic objects with no cycle generator, giving the same field types
        // as the survival overload.
        keyPercentage = new FloatLogaritmic((float)levelSO.keyPercentage, (ICycleGenerator)null);
        _spawnsPerSecond = new FloatLogaritmic(levelSO.frequency, (ICycleGenerator)null);
        _linesDistance = levelSO.linesDistance;
        _sphereProperties = levelSO.sphereDefinition;
        _keyGroupsProbabilities = new Dictionary<KeyRainActionGroup, FloatLogaritmic>
        {
            {KeyRainActionGroup.MainAbilitiesAndClick, (FloatLogaritmic)levelSO.KeyGroupsInputDefinition.mainAbilitiesAndLClickPercentage },
            {KeyRainActionGroup.UltimateAbilitiesAndSpells, (FloatLogaritmic)levelSO.KeyGroupsInputDefinition.ultimateAbilityRClickAndSpellsPercentage },
            {KeyRainActionGroup.CameraControl, (FloatLogaritmic)levelSO.KeyGroupsInputDefinition.cameraControlPercentage },
            {KeyRainActionGroup.Items, (FloatLogaritmic)levelSO.KeyGroupsInputDefinition.itemKeysPercentage },
            {KeyRainActionGroup.Others, (FloatLogaritmic)levelSO.KeyGroupsInputDefinition.otherKeysPercentage }
        };
        // Stretches the scene object named CollectionSpace to the camera width and the level's
        // line distance, the same distance KeyRainManager uses to score hit accuracy.
        Transform collectionSpace = GameObject.Find("CollectionSpace").transform;
        collectionSpace.localScale = new Vector3(_cameraWidth, _linesDistance, 1f);
    }

    /// <summary>
    /// Survival variant: the asset already supplies FloatLogaritmic values, so they are assigned as
    /// they are.
    /// </summary>
    public void Initialize(KeyRainManager keyRainManager, KeyRainWarmUpSurvivalSO levelSO) 
    {
        _warmUpManager = keyRainManager;
        _warmUpManager.SetNumberKeys(_spheresInfo.Count);
        keyPercentage = levelSO.keyPercentage;
        _spawnsPerSecond = levelSO.spawnsPerSecond;
        _linesDistance = levelSO.linesDistance;
        _sphereProperties = levelSO.sphereDefinition;
        _keyGroupsProbabilities = new Dictionary<KeyRainActionGroup, FloatLogaritmic>
        {
            {KeyRainActionGroup.MainAbilitiesAndClick, levelSO.KeyGroupsInputDefinition.mainAbilitiesAndLClickPercentage },
            {KeyRainActionGroup.UltimateAbilitiesAndSpells, levelSO.KeyGroupsInputDefinition.ultimateAbilityRClickAndSpellsPercentage },
            {KeyRainActionGroup.CameraControl, levelSO.KeyGroupsInputDefinition.cameraControlPercentage },
            {KeyRainActionGroup.Items, levelSO.KeyGroupsInputDefinition.itemKeysPercentage },
            {KeyRainActionGroup.Others, levelSO.KeyGroupsInputDefinition.otherKeysPercentage }
        };
        Transform collectionSpace = GameObject.Find("CollectionSpace").transform;
        collectionSpace.localScale = new Vector3(_cameraWidth, _linesDistance, 1f);
    }


    public void SpawnFigures(int time)
    {
        // Clears the shared deleteSpheres flag before spawning; any running loop is stopped first
        // so that only one spawn coroutine runs at a time.
        SphereQuad.deleteSpheres = false;
        _timeSerie = time;
        if (_spawnRoutine != null) StopCoroutine(_spawnRoutine);
        _spawnRoutine = StartCoroutine(SpawnFiguresRoutine());
    }
    public void StopSpawnFigures()
    {
        _timeSerie = 0;
        if (_spawnRoutine != null) StopCoroutine(_spawnRoutine);
        _spawnRoutine = null;
    }

    /// <summary>
    /// Each pass picks a sphere and a spawn point, instantiates the prefab there, initializes it
    /// with this level's sphere settings and registers it with the manager.
    /// </summary>
    public IEnumerator SpawnFiguresRoutine()
    {
        while (_timeSerie > 2)
        {
            SphereInfo sphereInfo = GetRandomSphereInfo();
            KeyRainSpawnPoint spawnPoint = GetRandomSpawnPoint();
            Vector3 spawnPosition = GetSpawnPosition(spawnPoint);
            var sphere = Instantiate(_sphereQuadPrefab, spawnPosition, Quaternion.identity).GetComponent<SphereQuad>();
            sphere.InitializeSphereQuad(_sphereProperties, spawnPoint, sphereInfo, _warmUpManager);
            _warmUpManager.AddSphere(sphere);
            // The rate is read again on each pass, so the delay follows its current value; for
            // example, 2 spawns per second gives a 0.5 second wait.
            yield return new WaitForSeconds(1f / _spawnsPerSecond.GetValue());
        }
    }

    private KeyRainSpawnPoint GetRandomSpawnPoint()
    {
        // Int Random.Range excludes the maximum, so with four names this yields 0 to 3, each spawn
        // point with equal chance.
        return (KeyRainSpawnPoint)Random.Range(0, System.Enum.GetNames(typeof(KeyRainSpawnPoint)).Length);
    }

    private Vector3 GetSpawnPosition(KeyRainSpawnPoint spawnPoint)
    {
        // Top points spawn at y 5.5 within one half of the screen, kept 1.5 units from the side
        // edge. Side points spawn 0.5 units beyond the screen edge at a y between 3 and 4.5. With
        // width 17.78, TopLeft x ranges from about -7.39 to 0.
        Vector3 spawnPosition;
        switch (spawnPoint)
        {
            case KeyRainSpawnPoint.TopLeft:
                spawnPosition = new Vector3(Random.Range(-_cameraWidth / 2 + 1.5f, 0), 5.5f, 0);
                break;
            case KeyRainSpawnPoint.TopRight:
                spawnPosition = new Vector3(Random.Range(0, _cameraWidth / 2 - 1.5f), 5.5f, 0);
                break;
            case KeyRainSpawnPoint.SideLeft:
                spawnPosition = new Vector3(-(_cameraWidth / 2) - 0.5f, Random.Range(3f, 4.5f), 0);
                break;
            case KeyRainSpawnPoint.SideRight:
                spawnPosition = new Vector3((_cameraWidth / 2) + 0.5f, Random.Range(3f, 4.5f), 0);
                break;
            // Not reached for the four defined values; it falls back to the right side position.
            default:
                spawnPosition = new Vector3((_cameraWidth / 2) + 0.5f, Random.Range(3f, 4.5f), 0);
                break;
        }
        return spawnPosition;
    }

    private Color GetColor(KeyAction keyAction)
    {
        return _sphereColors.GetActionGroupColor(GetKeyRainActionGroup(keyAction));
    }

    private SphereInfo GetRandomSphereInfo()
    {
        SphereInfo sphereInfo = new SphereInfo();
        // Key percentage is a percent, so 70 becomes 0.7; a roll above that, about 30 percent of
        // the time, yields the move-click sphere instead of a keyed one.
        bool isValueLesserThanKeyPercentage = Random.value > keyPercentage.GetValue() * 0.01f;
        if (isValueLesserThanKeyPercentage)
        {
            sphereInfo = _spheresInfo.FirstOrDefault(x => x.keyAction == KeyAction.evtPlayerMoveClick);
            return sphereInfo;
        }
        KeyRainActionGroup actionGroup = GetRandomActionGroupToSpawn();
        sphereInfo = GetRandomSphereInfoFromGroupID(actionGroup);
        return sphereInfo;
    }

    private KeyRainActionGroup GetRandomActionGroupToSpawn()
    {
        // Stays None only if the roll exceeds every cumulative sum.
        KeyRainActionGroup actionGroup = KeyRainActionGroup.None;   
        // Roulette selection: with weights 40, 30, 10, 10, 10 the total is 100. A roll of 55
        // passes the first cumulative sum, 40, but not the second, 70, so the second group in
        // enumeration order wins. If every weight is zero, the roll is 0 and the first entry wins,
        // since 0 <= 0.
        float totalPercentage = _keyGroupsProbabilities.Sum(groupPercentage => groupPercentage.Value.GetValue());
        float randomValue = Random.Range(0, totalPercentage);
        float accumulatedPercentage = 0;
        foreach (var groupPercentage in _keyGroupsProbabilities)
        {
            accumulatedPercentage += groupPercentage.Value.GetValue();
            if (randomValue <= accumulatedPercentage)
            {
                actionGroup = groupPercentage.Key;
                break;
            }
        }
        return actionGroup;
    }

    private SphereInfo GetRandomSphereInfoFromGroupID(KeyRainActionGroup actionGroup)
    {
        SphereInfo sphereInfo;
        List<KeyAction> actionGroupKeyActions = _groupActions.GetKeyActionsFromGroup(actionGroup);

        List<SphereInfo> sphereInfosFromGroupAndAvailables = new List<SphereInfo>();
        foreach (SphereInfo sphereInfoToCheck in _spheresInfo)
        {
            // A sphere qualifies only if its action belongs to the group and currently has a key
            // bound in InputManager.
            if (actionGroupKeyActions.Contains(sphereInfoToCheck.keyAction) && InputManager.IsKeyCastBound(sphereInfoToCheck.keyAction))
            {
                sphereInfosFromGroupAndAvailables.Add(sphereInfoToCheck);
            }
        }

        if (sphereInfosFromGroupAndAvailables.Count == 0)
        {
            Debug.Log($">>>{nameof(KeyCoordinationSpawner)}: Trying to create random sphere from action group {actionGroup} and no spheres from that " +
                $"action group are created");
            // With no candidate in the group, this falls back to index 0, the move-click entry
            // added first in Awake.
            sphereInfo = _spheresInfo[0];
        }
        else
        {
            sphereInfo = sphereInfosFromGroupAndAvailables[Random.Range(0, sphereInfosFromGroupAndAvailables.Count)];
        }
        return sphereInfo;
    }
}
