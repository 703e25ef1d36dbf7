/*
 * Keeps a row of rank toggles in step with the saved weekly-routine rank and reloads it whenever
 * user data changes while enabled. Each pick is reported through OnRankSelected, and Unranked is
 * reported when every toggle is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankPickerUI : BasePickerUI
{
    public Delegates.VoidTDelegate<LeagueRank> OnRankSelected; 
    
    protected override void OnEnable ()
    {
        base.OnEnable();
        LoadRank();
        PlayerDB.OnChangedUserData += LoadRank;
    }
    private void OnDisable ()
    {
        PlayerDB.OnChangedUserData -= LoadRank;
    }

    private void LoadRank()
    {
        SetInitialRank ( PlayerDB.userData.weeklyRoutineUserConfig.Rank );
    }

    private void SetInitialRank ( LeagueRank rank )
    {
        if( rank == LeagueRank.Unranked )
        {
            ClearToggles();
            return;
        }
        // Toggle order follows rank values starting at 1, so the toggle index is the value minus
        // 1; Unranked has no toggle.
        _toggles[(int) rank - 1].isOn = true;
    }

    private void SetRank( LeagueRank rank )
    {
        if( rank != LeagueRank.Unranked)
            HideWarning();
        
        OnRankSelected?.Invoke( rank );
    }
    
    public void OnToggledRank (Toggle toggle)
    {
        if (!toggle.isOn)
        {
            // Because the base allows switch-off, the user can clear the last toggle; only then is
            // Unranked reported.
            if( !_toggleGroup.AnyTogglesOn())
                SetRank( LeagueRank.Unranked );
            return;
        }
        
        if (toggle.TryGetComponent(out LeagueRankEnumClass leagueRankClass))
        {
            SetRank(leagueRankClass.leagueRank);
        }
        else
        {
            Debug.LogWarning(">>>RankPickerUI: Element doesnt have a LeagueRankEnumClass component attached.");
        }        
    }

}
