/*
 * Shows the saved weekly-routine role as a selected toggle on enable and reports each role pick
 * through OnRoleSelected. Role._MAX stands for no role, both when loading and when every toggle is
 * switched off.
 */
using UnityEngine;
using UnityEngine.UI;

public class RolePickerUI : BasePickerUI
{
    public Delegates.VoidTDelegate<Role> OnRoleSelected;
    
    protected override void OnEnable ()
    {
        base.OnEnable();
        SetInitialRole ( PlayerDB.userData.weeklyRoutineUserConfig.Role );
    }

    private void SetInitialRole ( Role role )
    {
        if( role == Role._MAX )
        {
            ClearToggles();
            return;
        }
        // Unlike the rank and commitment pickers, the toggle index is the role value itself,
        // counting from 0.
        _toggles[(int) role].isOn = true;
    }

    private void SetRole( Role role )
    {
        if( role != Role._MAX)
            HideWarning();
        
        OnRoleSelected?.Invoke( role );
    }
    
    public void OnToggledRole (Toggle toggle)
    {
        if (!toggle.isOn)
        {
            if( !_toggleGroup.AnyTogglesOn())
                SetRole( Role._MAX );
            return;
        }
        
        if (toggle.TryGetComponent(out RoleEnumClass roleClass))
        {
            SetRole(roleClass.role);
        }
        else
        {
            Debug.LogWarning(">>>RolePickerUI: Element doesnt have a RoleEnumClass component attached.");
        }        
    }
}
