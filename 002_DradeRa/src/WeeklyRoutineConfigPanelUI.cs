/*
 * Edits a working copy of the user's weekly routine config. The pickers and the survival toggle
 * write only into that copy. Saving checks that role and rank are set and shows warnings if they
 * are not. A valid copy is stored in PlayerDB, saved and passed to TailoredRoutineManager. Each
 * enable starts a new copy from the stored config, so unsaved edits from an earlier visit are
 * dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeeklyRoutineConfigPanelUI : MonoBehaviour
{
    [SerializeField] CommitmentPickerUI _commitmentPickerUI;
    [SerializeField] RolePickerUI _rolePickerUI;
    [SerializeField] RankPickerUI _rankPickerUI;
    [SerializeField] SliderToggle _includeSurvivalsToggle;

    [Header("Validation Warning"), SerializeField]
    GameObject _saveWarningObject;
    
    /// <summary>
    /// Replaced in OnEnable, so this initial instance is never the one edited.
    /// </summary>
    WeeklyRoutineUserConfig _temporalRoutineConfig = new WeeklyRoutineUserConfig();
    
    void OnEnable()
    {
        _temporalRoutineConfig = new WeeklyRoutineUserConfig(PlayerDB.userData.weeklyRoutineUserConfig);
        
        // The handler is bound to this copy; OnDisable removes it from the same instance, because
        // the field changes only in OnEnable.
        _commitmentPickerUI.OnCommitmentSelected += _temporalRoutineConfig.SetCommitment;
        _rolePickerUI.OnRoleSelected += OnRoleSelected;
        _rankPickerUI.OnRankSelected += OnRankSelected;
        if (_saveWarningObject)
        {
            _saveWarningObject.SetActive(false);
        }
        
        _rolePickerUI.HideWarning();
        _rankPickerUI.HideWarning();
        
        // Once the user has been evaluated and the rank is set, the rank picker's parent is
        // hidden, and nothing here shows it again.
        if (PlayerDB.userData.performance.HasBeenEvaluatedBefore() && _temporalRoutineConfig.Rank != LeagueRank.Unranked)
        {
            _rankPickerUI.transform.parent.gameObject.SetActive(false);
        }
        
        if (_includeSurvivalsToggle)
        {
            // Starts the toggle at the stored survival choice.
            _includeSurvivalsToggle.SetIsOnWithoutNotify(_temporalRoutineConfig.IncludeSurvivals);
        }
    }
    
    void OnDisable()
    {
        _commitmentPickerUI.OnCommitmentSelected -= _temporalRoutineConfig.SetCommitment;
        _rolePickerUI.OnRoleSelected -= OnRoleSelected;
        _rankPickerUI.OnRankSelected -= OnRankSelected;
    }
    
    void OnRoleSelected(Role role)
    {
        _temporalRoutineConfig.SetRole(role);
        
        // The warning clears as soon as a selection makes the copy pass the check; OnRankSelected
        // does the same for rank.
        if( _saveWarningObject != null && _temporalRoutineConfig.IsRoutineDataSet())
        {
            _saveWarningObject.SetActive(false);
        }
    }
    
    void OnRankSelected(LeagueRank rank)
    {
        _temporalRoutineConfig.SetRank(rank);
        
        if(_saveWarningObject != null && _temporalRoutineConfig.IsRoutineDataSet())
        {
            _saveWarningObject.SetActive(false);
        }
    }

    public void OnSaveRoutineConfig()
    {
        if (!_temporalRoutineConfig.IsRoutineDataSet())
        {
            if (_saveWarningObject)
            {
                _saveWarningObject.SetActive(true);
            }
            
            // Each missing field gets its own warning: the role picker when the role is _MAX and
            // the rank picker when the rank is Unranked, so both can show.
            if (_temporalRoutineConfig.Role == Role._MAX)
            {
                _rolePickerUI.ShowWarning();
            }
            
            if (_temporalRoutineConfig.Rank == LeagueRank.Unranked)
            {
                _rankPickerUI.ShowWarning();
            }
            
            Debug.LogWarning(">>> WeeklyRoutineConfigPanelUI: Cannot save, not all required fields are set.");
            return;
        }
        
        // A separate copy is stored, so later unsaved edits to the panel's copy do not change the
        // user data.
        PlayerDB.userData.weeklyRoutineUserConfig = new WeeklyRoutineUserConfig(_temporalRoutineConfig);
        PlayerDB.SaveUserData();
        
        // The manager receives the stored object, not the panel's working copy.
        TailoredRoutineManager.SetWeeklyRoutineConfiguration(PlayerDB.userData.weeklyRoutineUserConfig);
    }
    
    public void OnSurvivalToggled(bool toggleState)
    {
        // Only the working copy changes until the user saves.
        _temporalRoutineConfig.SetIncludeSurvivals(toggleState);
    }
}
