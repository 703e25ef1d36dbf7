using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// a custom Unity Button implementation
public class DefaultButton : Selectable
{
    // reference to the inspector for the button animation
    [Space]
    [SerializeField] private ButtonAnimation _initialAnimationButton;

    // event and action
    [Space]
    public UnityEvent onClick;

    // component that changes the look of the button in disabled state
    private IDisabledStateHandle _disabledState;

    // how the button looks in default state 
    private Sprite _normalSprite;

    // whether the pointer is over the button and whether the button is disabled
    private bool _isOver;
    private bool _isDisabled;
    
    // awake
    protected override void Awake()
    {
        // The base Awake must run first so that targetGraphic is set up before it is read.
        base.Awake();

        if (targetGraphic)
        {
            // targetGraphic must be an Image; any other Graphic makes this cast throw.
            _normalSprite = ((Image)targetGraphic).sprite;
        }
        else
        {
            Debug.LogError($">>> {name}: Target graphic not found.");
            Destroy(this);
        }

        // find the disabled state component if any
        _disabledState = GetComponent<IDisabledStateHandle>();
    }
    
	// button behavior

    // when we enter the button area
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering is tracked here because OnPointerUp only triggers a click when release happens
        // over the button.
        _isOver = true;

        base.OnPointerEnter(eventData);
    }

    // when mouse leaves the button area
    public override void OnPointerExit(PointerEventData eventData)
    {
        _isOver = false;

        base.OnPointerExit(eventData);
        
        // When the pointer leaves while the button is disabled, the disabled look is kept instead
        // of going back to normal.
        if (!_isDisabled)
        {
            DoStateTransition(SelectionState.Normal, true);
        }
    }

    // event handler for mouse click up
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        
        // do nothing if the button is disabled
        if (_isDisabled)
        {
            return;
        }

        // Releasing outside the button cancels the click and only restores the normal look.
        if (_isOver)
        {
            // do onClick action/event
            onClick.Invoke();
            
            DoStateTransition(SelectionState.Highlighted, true);
        }
        else
        {
            DoStateTransition(SelectionState.Normal, true);
        }
    }

    // to update the selection state (look)
    // states are: normal, highlighted, pressed, selected and disabled
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // All of the disabled logic depends on this flag, which follows the last state given to
        // the transition.
        _isDisabled = state == SelectionState.Disabled;
        
        base.DoStateTransition(state, instant);
        
        // switch the state
        if (state == SelectionState.Disabled)
        {
            _disabledState?.DisableState();
        }
        else
        {
            _disabledState?.EnableState();
        }
    }
}
