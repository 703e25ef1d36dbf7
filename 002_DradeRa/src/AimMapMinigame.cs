/*
 * Runs a two-lane dodge minigame in a HUD panel: a marker sits under the left or right key hint,
 * and one reused obstacle is dropped from the top of a random lane on a timer. Start lays out the
 * panel, derives lane positions and fits a 2D collider before spawning both objects, and
 * Initialize must run before StartMinigame because it builds the spawn coroutine. Update recycles
 * the obstacle once it drops past the panel, scores a dodge when it passes the marker untouched,
 * and follows the held lane key.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AimMapMinigame : MonoBehaviour
{
    public Image minigameBackground;
    public AimMapWarmUpManager aimMapWarmUpManager;
    [SerializeField] private RectTransform _leftPanelPlaceHolder;
    [SerializeField] private RectTransform _rightPanelPlaceHolder;

    public GameObject mainUIPrefab;
    public GameObject obstacleUIPrefab;

    private GameObject _mainUIGO;
    private AimMapObstacle _obstacleUIGO;

    public TextMeshProUGUI leftKeyText;
    public TextMeshProUGUI rightKeyText;

    [HideInInspector] public Minimap minimapSide;

    public BoxCollider2D minigameCollider;

    /// <summary>
    /// Read through GetValue on every cycle: force divisor for the fall, launches per second, and
    /// jitter half-width in seconds.
    /// </summary>
    private FloatLogaritmic _obstacleSpeed;
    private FloatLogaritmic _obstaclePerSecond;
    private FloatLogaritmic _obstacleTimeframe;

    private Vector3 _leftObstaclePos;
    private Vector3 _rightObstaclePos;

    private Vector3 _leftCharacterSwpawnPos;
    private Vector3 _rightCharacterSwpawnPos;

    /// <summary>
    /// True while the obstacle waits at a start slot; the routine launches only when it is set, so
    /// timer ticks during a fall are skipped.
    /// </summary>
    private bool _repositionedObstacle = true;

    private IEnumerator _spawnObstacleRoutine;

    //adjustments
    private float _offset = 15f;
    /// <summary>
    /// Multipliers on the key texts' y giving the obstacle start height and the marker height.
    /// </summary>
    private const float OBSTACLE_OFFSET_Y = 7f;
    private const float CHARACTER_OFFSET_Y = 2.5f;

    private void Start()
    {
        // The background is placed first so the corners AdjustColliderPosition reads match the
        // placeholder layout.
        AdjustHUDPosition();
        CalculateSpawnPositions();
        AdjustColliderPosition();

        //spawn mainUI
        _mainUIGO = Instantiate(mainUIPrefab, _leftCharacterSwpawnPos, Quaternion.identity, minigameBackground.transform);

        //spawn obstacle
        if ((int)Random.Range(0f, 2f) == 1)
        {
            // The int cast of Random.Range(0f, 2f) is almost always 0 or 1, roughly a coin flip
            // between lanes.
            _obstacleUIGO = Instantiate(obstacleUIPrefab, _leftObstaclePos, Quaternion.identity, minigameBackground.transform).GetComponent<AimMapObstacle>();
        }
        else
        {
            _obstacleUIGO = Instantiate(obstacleUIPrefab, _rightObstaclePos, Quaternion.identity, minigameBackground.transform).GetComponent<AimMapObstacle>();
        }

        _obstacleUIGO.SetManager(aimMapWarmUpManager);

        //set key to UI
        leftKeyText.text = KeyMapHelperUI.GetKeyAvailableActionUI(KeyAction.evtCastAvatarSpell1, true, true);
        rightKeyText.text = KeyMapHelperUI.GetKeyAvailableActionUI(KeyAction.evtCastAvatarSpell2, true, true);
    }

    public void Initialize(AimMapWarmUpManager manager, AimMapWarmUpSO levelSO)
    {
        aimMapWarmUpManager = manager;

        _obstacleSpeed = new FloatLogaritmic(levelSO.minigameObstacleSpeed, null);
        _obstaclePerSecond = new FloatLogaritmic(levelSO.minigameObstaclePerSecond, null);
        _obstacleTimeframe = new FloatLogaritmic(levelSO.minigameObstacleTimeframe, null);

        _spawnObstacleRoutine = SpawnObstacleRoutine();
    }

    public void Initialize(AimMapWarmUpManager manager, AimMapWarmUpSurvivalSO levelSO)
    {
        aimMapWarmUpManager = manager;

        _obstacleSpeed = levelSO.minigameObstacleSpeed;
        _obstaclePerSecond = levelSO.minigameObstaclesPerSecond;
        _obstacleTimeframe = levelSO.minigameObstacleTimeframe;

        _spawnObstacleRoutine = SpawnObstacleRoutine();
    }

    public void StartMinigame()
    {
        StartCoroutine(_spawnObstacleRoutine);
    }

    public void StopMinigame()
    {
        RepositionObstacle();
        StopCoroutine(_spawnObstacleRoutine);
    }

    private IEnumerator SpawnObstacleRoutine()
    {
        while (true)
        {
            // Waits 1 / perSecond seconds plus a jitter in [-timeframe, timeframe]; e.g. 0.5 per
            // second with a 0.5 timeframe waits between 1.5 and 2.5 seconds.
            float _offset = Random.Range(-_obstacleTimeframe.GetValue(), _obstacleTimeframe.GetValue());
            yield return new WaitForSeconds(1f / _obstaclePerSecond.GetValue() + _offset);

            if (_repositionedObstacle)
            {
                // Launching re-arms dodged; a collision clears it, so CheckDodge only scores
                // obstacles that passed untouched.
                _obstacleUIGO.ResetVelocity(_obstacleSpeed.GetValue());
                _obstacleUIGO.dodged = true;
                _repositionedObstacle = false;
            }
        }
    }

    public void RepositionObstacle()
    {
        if ((int)Random.Range(0f, 2f) == 1)
        {
            _obstacleUIGO.transform.position = _leftObstaclePos;
        }
        else
        {
            _obstacleUIGO.transform.position = _rightObstaclePos;
        }

        // The collider is re-enabled because CheckDodge turned it off after a scored dodge.
        _repositionedObstacle = true;
        _obstacleUIGO.EnableCollider();
        _obstacleUIGO.SetVelocityZero();
    }

    private void CheckDodge()
    {
        // Clearing both makes this fire once per fall, though Update calls it every frame while
        // the obstacle is below the marker.
        if (_obstacleUIGO.dodged)
        {
            aimMapWarmUpManager.AddSuccess(ETargetTypes.Minigame);
            _obstacleUIGO.DisableCollider();
            _obstacleUIGO.dodged = false;
        }
    }

    private void Update()
    {
        // The recycle limit is tested first; only an obstacle above it but below the marker is
        // checked for a dodge.
        if (_obstacleUIGO.transform.position.y < minigameCollider.transform.position.y - _offset)
        {
            RepositionObstacle();
        }
        else if (_obstacleUIGO.transform.position.y < _mainUIGO.transform.position.y)
        {
            CheckDodge();
        }

        if (PopupsManager.instance.currentPopup == null)
        {
            SummonerInputKey();
        }
    }

    private void SummonerInputKey()
    {
        // GetKey is a held-key test; the right key is checked first, so holding both keeps the
        // marker in the right lane.
        if (InputManager.GetKey(KeyAction.evtCastAvatarSpell2))
        {
            _mainUIGO.transform.position = _rightCharacterSwpawnPos;
        }
        else if (InputManager.GetKey(KeyAction.evtCastAvatarSpell1))
        {
            _mainUIGO.transform.position = _leftCharacterSwpawnPos;
        }
    }

    private void AdjustColliderPosition()
    {
        Camera mainCamera = Camera.main;
        var rectTransform = minigameBackground.transform as RectTransform;
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);

        // corners[0] and [2] are bottom-left and top-right; converted as screen points to world
        // space, their midpoint and difference give the collider's centre and size.
        Vector3 worldCorner1 = mainCamera.ScreenToWorldPoint(corners[0]);
        Vector3 worldCorner3 = mainCamera.ScreenToWorldPoint(corners[2]);

        Vector3 worldPosition = (worldCorner1 + worldCorner3) / 2;
        Vector3 worldSize = worldCorner3 - worldCorner1;

        minigameCollider.transform.position = new Vector3(worldPosition.x, worldPosition.y, 0);
        minigameCollider.size = new Vector2(worldSize.x, worldSize.y);
        minigameCollider.offset = Vector2.zero;
    }

    private void CalculateSpawnPositions()
    {
        // Lanes share the key texts' x and z while y is scaled, e.g. a key text at y = 100 gives
        // an obstacle start at 700 and a marker at 250.
        _leftObstaclePos = new Vector3(leftKeyText.transform.position.x,
            (leftKeyText.transform.position.y * OBSTACLE_OFFSET_Y),
            leftKeyText.transform.position.z);

        _rightObstaclePos = new Vector3(rightKeyText.transform.position.x,
            (rightKeyText.transform.position.y * OBSTACLE_OFFSET_Y),
            rightKeyText.transform.position.z);

        _leftCharacterSwpawnPos = new Vector3(leftKeyText.transform.position.x,
            (leftKeyText.transform.position.y * CHARACTER_OFFSET_Y),
            leftKeyText.transform.position.z);

        _rightCharacterSwpawnPos = new Vector3(rightKeyText.transform.position.x,
            (rightKeyText.transform.position.y * CHARACTER_OFFSET_Y),
            rightKeyText.transform.position.z);
    }

    private void AdjustHUDPosition()
    {
        var rectTransform = minigameBackground.transform as RectTransform;

        var placeHolderRectTransform = GetPlaceHolderBasedOnMapPosition(minimapSide);
        rectTransform.position = placeHolderRectTransform.position;
        rectTransform.anchoredPosition = placeHolderRectTransform.anchoredPosition;
        rectTransform.sizeDelta = placeHolderRectTransform.sizeDelta;
        rectTransform.anchorMin = placeHolderRectTransform.anchorMin;
        rectTransform.anchorMax = placeHolderRectTransform.anchorMax;
        rectTransform.pivot = placeHolderRectTransform.pivot;
        rectTransform.localRotation = placeHolderRectTransform.localRotation;
        rectTransform.localScale = placeHolderRectTransform.localScale;

        Debug.Log($"Minigame Background Rect position: {rectTransform.position}");
    }

    private RectTransform GetPlaceHolderBasedOnMapPosition(Minimap minimap)
    {
        // Only RIGHT selects the right placeholder; LEFT, NONE and any other value fall back to
        // the left one.
        switch (minimap)
        {
            case Minimap.LEFT:
                return _leftPanelPlaceHolder;
            case Minimap.RIGHT:
                return _rightPanelPlaceHolder;
            case Minimap.NONE:
                return _leftPanelPlaceHolder;
            default:
                return _leftPanelPlaceHolder;
        }
    }
}
