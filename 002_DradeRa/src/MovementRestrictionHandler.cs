/*
 * Shows the player's movement range circle after a click on empty ground beyond the allowed
 * distance. Awake registers this handler with the movement handler, Start builds the RangeDisplay,
 * and the mouse click events are handled while the component is enabled. _range is stored as the
 * output of EasingUtil.EspaceLolToUni, so SetRange and UpdateRange take the unconverted value.
 */
using UnityEngine;

public class MovementRestrictionHandler : MonoBehaviour
{
    private MovementRestrictionConfig _data;

    private ChampionController _player;
    private PlayerMouseInputController _mouseInputController;
    private PlayerInputDistributor _playerInputDistributor;
    private PlayerMovementAndAttackHandler _movementHandler;
    
    private RangeDisplay _movementRangeDisplay;
    private ToggleRangeDisplayVisibility _toggleRangeDisplayVisibility;

    private float _range;

    private bool _isRecommendedValue;

    private Coroutine _hideCoroutine;

    private void Awake()
    {
        _player = GetComponent<ChampionController>();
        _playerInputDistributor = _player.GetComponent<PlayerInputDistributor>();
        _mouseInputController = _playerInputDistributor.MouseInputController;
        _data = ResourcesFactory.Get<MovementRestrictionConfig>("MovementRestrictionConfig");
        _movementHandler = _playerInputDistributor.MovementAndAttackHandler;
        _movementHandler.SetMovementRestriction(this);
    }
    
    void Start()
    {
        InitializeRangeDisplay();
    }
    
    private void OnEnable()
    {
        _mouseInputController.OnClick += OnMoveClick;
        _mouseInputController.OnTryToAutoAttack += OnMoveClick;
        _mouseInputController.OnAttackMoveClick += OnMoveClick;
    }

    private void OnDisable()
    {
        _mouseInputController.OnClick -= OnMoveClick;
        _mouseInputController.OnTryToAutoAttack -= OnMoveClick;
        _mouseInputController.OnAttackMoveClick -= OnMoveClick;
    }
    
    /// <summary>
    /// The display uses whatever _range holds at Start, so a SetRange call made before Start still
    /// takes effect. After setup the display is hidden, and the toggle starts in its not-visible
    /// state.
    /// </summary>
    void InitializeRangeDisplay()
    {
        _movementRangeDisplay = _player.gameObject.AddComponent<RangeDisplay>();
        _movementRangeDisplay.SetRange(new RangeDisplayFloat(_range));
        _toggleRangeDisplayVisibility = new ToggleRangeDisplayVisibility(_movementRangeDisplay, false);
        _movementRangeDisplay.SetVisibilityType(_toggleRangeDisplayVisibility);
        _movementRangeDisplay.SetColor(_data.color);
        _movementRangeDisplay.SetVisible(true);
        _movementRangeDisplay.SetInvisible();
    }

    public void SetRange(int range)
    {
        _range = EasingUtil.EspaceLolToUni(range);
        if (_movementRangeDisplay != null)
        {
            _movementRangeDisplay.SetRange(new RangeDisplayFloat(_range));
        }
    }
    
    public float GetRangeInLeagueUnits()
    {
        return EasingUtil.EspaceUniToLol(_range);
    }

    /// <summary>
    /// Unlike SetRange, this has no null check, so it needs the display that Start creates.
    /// </summary>
    public void UpdateRange(int range)
    {
        _range = EasingUtil.EspaceLolToUni(range);
        _movementRangeDisplay.SetRangeWithCoroutine(_range);
    }

    public void SetRecommendedValue(bool recommendedRangeState)
    {
        _isRecommendedValue = recommendedRangeState;
    }

    public bool IsRecommendedValue()
    {
        return _isRecommendedValue;
    }
    
    public bool IsRangeVisible() => _movementRangeDisplay.IsStateVisible();

    /// <summary>
    /// Stops any pending delayed hide first, so an earlier timer cannot flip the toggle again while
    /// the range is shown anew.
    /// </summary>
    public void ShowRange()
    {
        if (_hideCoroutine != null)
        {
            StopCoroutine(_hideCoroutine);
        }
        _toggleRangeDisplayVisibility.FlipState();
    }
    
    /// <summary>
    /// The coroutine flips the toggle once after the configured timeOnScreen, which hides what
    /// ShowRange revealed.
    /// </summary>
    public void HideRangeAfterSeconds()
    {
        _hideCoroutine = StartCoroutine(_toggleRangeDisplayVisibility.FlipVisibilityStateAfterSeconds(_data.timeOnScreen));
    }

    public void ShowAndHideAfterSeconds()
    {
        ShowRange();
        HideRangeAfterSeconds();
    }

    /// <summary>
    /// Ignores clicks on an actor, clicks inside the range, and clicks made while the range is
    /// already visible. Only a click on empty ground beyond the range shows it and schedules its
    /// hide.
    /// </summary>
    private void OnMoveClick(Vector3 targetPos, Actor _hoveredActor)
    {
        if (_hoveredActor != null)
        {
            return;
        }
      
        if (PositionInRange(targetPos))
        {
            return;
        }

        if (_toggleRangeDisplayVisibility.IsVisible())
        {
            return;
        }
        ShowAndHideAfterSeconds();
    }

    /// <summary>
    /// Uses full 3D distance and counts the edge as inside. For example, with the player at the
    /// origin and _range 5, a target at (3, 0, 4) is exactly 5 away and passes.
    /// </summary>
    public bool PositionInRange(Vector3 pos)
    {
        return Vector3.Distance(pos, _player.transform.position) <= _range;
    }
}
