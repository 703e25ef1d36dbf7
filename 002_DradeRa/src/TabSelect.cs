/*
 * Adds Tab and Shift+Tab keyboard navigation between UI Selectables. Start, as a coroutine, waits
 * until exactly one EventSystem exists, caches it and selects the configured first item. OnEnable
 * repeats that selection on later re-enables, and Update moves the selection on each Tab press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabSelect : MonoBehaviour
{

    [SerializeField]
    GameObject _firstSelectableItem;

    EventSystem _eventSystem;

    /// <summary>
    /// On the first enable this runs before Start, while _eventSystem is still null, so the initial
    /// selection comes from Start instead.
    /// </summary>
    void OnEnable()
    {
        // select first item by default
        if (_eventSystem && _firstSelectableItem)
        {
            _eventSystem.SetSelectedGameObject(_firstSelectableItem);
        }
    }

    System.Collections.IEnumerator Start()
    {
        // wait for the eventsystem to show up
        EventSystem[] eventSystems = FindObjectsOfType<EventSystem>();
        // Tab navigation stays inactive until the scene holds exactly one EventSystem. The search
        // repeats once per frame.
        while (eventSystems.Length != 1)
        {
            yield return null;
            eventSystems = FindObjectsOfType<EventSystem>();
        }
        _eventSystem = eventSystems[0];

        if (_firstSelectableItem)
        {
            _eventSystem.SetSelectedGameObject(_firstSelectableItem);
        }
    }

    void Update()
    {
        // code to navigate between UI elements using Tab key and Shift+Tab
        if (Input.GetKeyDown(KeyCode.Tab) && _eventSystem)
        {
            Selectable next = null, current = null;
            if (_eventSystem.currentSelectedGameObject != null)
            {
                Debug.Log(">>> EventSystem " + _eventSystem.currentSelectedGameObject.name);
                if (_eventSystem.currentSelectedGameObject.activeInHierarchy)
                {
                    current = _eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
                }
            }
            if (current != null)
            {
                // Shift reverses direction: it tries the left neighbour, then the one above. Plain
                // Tab tries right, then down, following each Selectable's navigation setup.
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    next = current.FindSelectableOnLeft();
                    if (next == null) next = current.FindSelectableOnUp();
                }
                else
                {
                    next = current.FindSelectableOnRight();
                    if (next == null) next = current.FindSelectableOnDown();
                }
            }
            else if (Selectable.allSelectablesArray.Length > 0)
            {
                // When nothing usable is selected, Tab falls back to the first entry of Unity's
                // list of active Selectables.
                next = Selectable.allSelectablesArray[0];
            }

            if (next != null)
            {
                next.Select();
            }
        }
    }
}
