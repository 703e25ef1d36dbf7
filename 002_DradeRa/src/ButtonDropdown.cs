using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Custom button control that can expand/reduce the options in a list panel
public abstract class ButtonDropdown<T> : MonoBehaviour
{
    // components references
    [SerializeField] protected Button headerButton;
    [SerializeField] protected LocalizedTMP headerLabel;
    [SerializeField] protected GameObject listPanel;
    [SerializeField] protected Transform content;
    [SerializeField] protected DropdownOptionButton itemPrefab;
    [SerializeField] protected ToggleGroup toggleGroup;
    [SerializeField] protected RectTransform arrow;

    [SerializeField] protected float arrowAnimationDuration = 0.15f;
    
    // list of game objects for each element of the list
    private readonly List<DropdownOptionButton> _spawnedItems = new();
    
    // to hold the options of the dropdown
    private readonly List<(T value, string label)> _options = new();
    
    // remember the selected item to update the visual when the dropdown is opened
    private int _selectedIndex = -1;

    // to keep the handle of the selected item until the list of options is set
    private bool _hasPendingSelection;
    private T _pendingSelection;
    
    // to animate the rotation of the arrow
    private float _arrowClosedZ;
    private Coroutine _arrowRoutine;
    
    // to delay the update of the button label until the next frame
    private Coroutine _headerLabelRoutine;
    
    // so client objects can register to OnSelected event
    public event Action<T> OnSelected;
    
    // for storing the results of the Raycasts
    private readonly List<RaycastResult> _raycastResults = new();
    
    protected virtual void Awake()
    {
        // add the Listener with the Action ToggleListPanel to the onClick event of the headerButton
        headerButton.onClick.AddListener(ToggleListPanel);
        
        // start off closed
        listPanel.SetActive(false);

        // get the initial zAngle of the carret icon, if it has been defined
        if (arrow != null)
        {
            _arrowClosedZ = arrow.localEulerAngles.z;
        }
    }

    // define the options of the dropdown
    protected void SetOptions(IReadOnlyList<(T value, string label)> options)
    {
        // reset list of DropdownOption items
        foreach (DropdownOptionButton dropdownOption in _spawnedItems)
        {
            // Destroy is deferred to the end of the frame, so the old items stay in the scene for
            // one frame while the new ones already exist.
            Destroy(dropdownOption.gameObject);
        }

        // The list is built complete before binding, because BindOptions replaces _spawnedItems
        // and _options together and indexes both by the same position.
        List<DropdownOptionButton> items = new List<DropdownOptionButton>(options.Count);
        
        // build new DropdownOption list
        for (int i = 0; i < options.Count; i++)
        {
            DropdownOptionButton item = Instantiate(itemPrefab, content);
            
            // assign the label of each DropdowOption
            item.SetLabel(options[i].label);
            
            items.Add(item);
        }

        BindOptions(options, items);
    }

    // options of the dropdown are already assigned to buttons in the scene
    protected void BindOptions(IReadOnlyList<(T value, string label)> options, IReadOnlyList<DropdownOptionButton> items)
    {
        // BindOptions expects items to hold at least as many entries as options; the loop below
        // indexes items by option position.
        _spawnedItems.Clear();
        _spawnedItems.AddRange(items);
        
        _options.Clear();
        _options.AddRange(options);
        
        // assign the clik action of each item
        for(int i = 0; i < _options.Count; i++)
        {
            DropdownOptionButton item = _spawnedItems[i];
            
            // assign a Toggle Group to each item
            item.Toggle.group = toggleGroup;
            
            // listener for clik event of the toggle
            int index = i;
            // Each listener captures its own copy of the index; capturing i directly would give
            // every item the final loop value.
            item.Toggle.onValueChanged.AddListener(isOn =>
            {
                // Toggles in a group also raise onValueChanged with false for the option being
                // turned off, so only the newly checked one selects.
                if (isOn)
                {
                    Select(index);
                }
            });
        }

        // correct selection if SetSelectedWithoutNotify() was called before options defined
        if (_hasPendingSelection)
        {
            // The flag is cleared first so that SetSelectedWithoutNotify, now seeing options,
            // applies the value instead of storing it again.
            _hasPendingSelection = false;
            SetSelectedWithoutNotify(_pendingSelection);
            return;
        }

        // A selection kept from an earlier option list is reused only while it still falls inside
        // the new list; for example index 3 survives a list of five but not a list of two.
        if (_selectedIndex >= 0 && _selectedIndex < _options.Count)
        {
            UpdateSelectionVisuals(_selectedIndex);
            return;
        }

        // With no earlier selection the first option is shown without raising OnSelected; an empty
        // list leaves the header unchanged.
        if (_options.Count > 0)
        {
            UpdateSelectionVisuals(0);
        }
    }

    // toggle the list panel
    private void ToggleListPanel()
    {
        SetListPanelOpen(!listPanel.activeSelf);
    }

    // to close the list when clicking elsewhere
    private void Update()
    {
        // ignore if the list panel isn't open
        if (!listPanel.activeSelf)
        {
            return;
        }
        
        // Without an EventSystem or input module there is no way to read the click, so the panel
        // stays open.
        EventSystem eventSystem = EventSystem.current;
        
        if (eventSystem == null || eventSystem.currentInputModule == null)
        {
            return;
        }
        
        // get the reference to the input module from the current EventSystem
        BaseInput input = eventSystem.currentInputModule.input;
        
        // ignore if the left button of the mouse isn't down
        if (!input.GetMouseButtonDown(0))
        {
            return;
        }
        
        // get the position of the mouse
        Vector2 screenPos = input.mousePosition;
        
        // check if the mouse is over the dropdown
        if (IsPointerOverDropdown(eventSystem, screenPos))
        {
            return;
        }

        // close the list panel
        SetListPanelOpen(false);
    }
    
    /// <summary>
    /// True when the click lands on this dropdown or its list panel, which may be placed outside
    /// this hierarchy.
    /// </summary>
    private bool IsPointerOverDropdown(EventSystem eventSystem, Vector2 screenPosition)
    {
        // create a PointerEventData based on the EventSystem and the position of the mouse
        PointerEventData pointerData = new PointerEventData(eventSystem)
        {
            position = screenPosition
        };

        // reset the list of results
        _raycastResults.Clear();
        
        // do the raycast
        eventSystem.RaycastAll(pointerData, _raycastResults);

        // loop through the results
        foreach (RaycastResult raycastResult in _raycastResults)
        {
            // get the transform of the gameobject hit
            Transform hit = raycastResult.gameObject.transform;

            // when the raycast hits the dopdown or any of its children return true
            if (hit.IsChildOf(transform) || hit.IsChildOf(listPanel.transform))
            {
                return true;
            }
        }

        return false;
    }
    
     // called when an option was selected
    private void Select(int index)
    {
        // Visuals are updated before the event, so subscribers already see the new header and
        // toggles.
        UpdateSelectionVisuals(index);
        
        // close the listpanel
        SetListPanelOpen(false);

        // notify the subscribers of the raised event 
        OnSelected?.Invoke(_options[index].value);
    }
    
    // to open or close the dropdown panel
    private void SetListPanelOpen(bool open)
    {
        listPanel.SetActive(open);
        AnimateArrow(open);
    }

    // apply animation to the arrow
    private void AnimateArrow(bool open)
    {
        // if the arrow image hasn't been set, then ignore
        if (arrow == null)
        {
            return;
        }
        
        // if the arrow is already animating, stop that animation an start another with the new direction
        if (_arrowRoutine is not null)
        {
            StopCoroutine(_arrowRoutine);
        }

        // The open angle is a half turn past the angle read in Awake, and closing returns to that
        // angle, so the caret never drifts after repeated toggles.
        _arrowRoutine = StartCoroutine(RotateRoutine(arrow, open ? _arrowClosedZ + 180 : _arrowClosedZ, arrowAnimationDuration));
    }

    // smooth animation for the open or close action of the arrow icon
    private IEnumerator RotateRoutine(RectTransform target, float targetZ, float duration)
    {
        // starting rotation
        Quaternion start = target.localRotation;
        
        // ending rotation
        Quaternion end = Quaternion.Euler(0, 0, targetZ);

        // progress
        float t = 0;
    
        // animation itiration until duration is reached
        while (t < 1)
        {
            // update t
            t += Time.unscaledDeltaTime / duration;
            
            // interpolate start and end to reach t rotation
            target.localRotation = Quaternion.Slerp(start, end, t);
            
            // Unscaled time keeps the caret moving while Time.timeScale is zero; t can pass 1 on
            // the last step, which the final assignment corrects.
            yield return null;
        }

        // make sure to set the final rotation
        target.localRotation = end;
    }

    // set the displayed option without invoking the OnSelected action
    public void SetSelectedWithoutNotify(T value)
    {
        // if options are not set yet, keep the handle of that setting
        if (_options.Count == 0)
        {
            // Only the latest value is kept; each call before options exist replaces the previous
            // one.
            _pendingSelection = value;
            _hasPendingSelection = true;
            return;
        }
        
        // find the index of the value to be selected
        int index = _options.FindIndex(o => EqualityComparer<T>.Default.Equals(o.value, value));
        
        // only set if a valid index was found
        if (index >= 0)
        {
            UpdateSelectionVisuals(index);
        }
    }
    
    // change the visual appreance of the dropdown to match the selection
    private void UpdateSelectionVisuals(int selectedIndex)
    {
        // This sets the toggles with SetSelected rather than through the click path, so Select and
        // OnSelected are not triggered from here.
        _selectedIndex = selectedIndex;

        // set the toggle of each item properly
        for (int i = 0; i < _spawnedItems.Count; i++)
        {
            _spawnedItems[i].SetSelected(i == selectedIndex);
        }

        // update the dropdown header label if it has been defined
        if (headerLabel != null)
        {
            // stop delayed label setting from previous calls before doing another one
            if (_headerLabelRoutine is not null)
            {
                StopCoroutine(_headerLabelRoutine);
            }
            
            // the header label of a dropdown appears to be different if set immediatly after closing of the dropdown list panel
            _headerLabelRoutine = StartCoroutine(SetHeaderLabelNextFrame(_options[selectedIndex].label));
        }
    }
    
    // the header label of a dropdown appears to be different if set immediatly after closing of the dropdown list panel
    private IEnumerator SetHeaderLabelNextFrame(string localizationKey)
    {
        // Setting the key one frame later is what keeps the header text correct right after the
        // list panel closes.
        yield return null;
        
        // call the SetKey method from the LocalizedTMP component
        headerLabel.SetKey(localizationKey);
    }
}
