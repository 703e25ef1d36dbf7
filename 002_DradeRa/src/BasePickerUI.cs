/*
 * Base for pickers built from a row of child toggles: each enable re-collects the toggles, takes
 * the first toggle's group if none is assigned, and lets that group have every toggle off.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BasePickerUI : MonoBehaviour
{
    [SerializeField] GameObject _warningObject;
    
    [SerializeField] protected ToggleGroup _toggleGroup;
    protected Toggle[] _toggles;

    protected virtual void OnEnable ()
    {
        _toggles = GetComponentsInChildren<Toggle>();
        if (_toggleGroup == null && _toggles.Length > 0)
            _toggleGroup = _toggles[ 0 ].group;

        if( _toggleGroup != null ) 
            _toggleGroup.allowSwitchOff = true;
    }

    public void ShowWarning()
    {
        if(_warningObject)
            _warningObject.SetActive( true );
    }
    public void HideWarning()
    {
        if(_warningObject)
            _warningObject.SetActive( false );
    }

    /// <summary>
    /// Turns each toggle off without firing its change callback, then asks the group to switch all
    /// toggles off.
    /// </summary>
    protected void ClearToggles()
    {
        foreach( var element in _toggles )
        {
            element.SetIsOnWithoutNotify(false);
        }
        _toggleGroup?.SetAllTogglesOff(true);
    }
}
