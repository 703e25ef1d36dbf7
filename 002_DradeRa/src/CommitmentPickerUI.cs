/*
 * Shows the player's saved weekly-routine commitment as a selected toggle when enabled, and
 * reports each newly selected commitment through OnCommitmentSelected. base.OnEnable must run
 * first because it fills the toggle array that SetInitialCommitment indexes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommitmentPickerUI : BasePickerUI
{
    private const ERoutineCommitment DEFAULT_COMMITMENT_UI = ERoutineCommitment.Medium;
    public Delegates.VoidTDelegate<ERoutineCommitment> OnCommitmentSelected; 
    
    protected override void OnEnable ()
    {
        base.OnEnable();
        SetInitialCommitment ( PlayerDB.userData.weeklyRoutineUserConfig.Commitment );
    }

    /// <summary>
    /// None shows Medium as selected. Toggle order must follow the enum values starting
    /// at 1, because the index is the value minus 1.
    /// </summary>
    private void SetInitialCommitment ( ERoutineCommitment commitment )
    {
        ERoutineCommitment initialCommitment = commitment == ERoutineCommitment.None
                                              ? DEFAULT_COMMITMENT_UI
                                              : commitment;
        // A saved value past the number of toggles throws IndexOutOfRangeException here.
        _toggles[(int) initialCommitment - 1].isOn = true;
    }

    private void SetCommitmentSelected( ERoutineCommitment commitment )
    {
        OnCommitmentSelected?.Invoke( commitment );
    }
    
    public void OnToggledCommitment (Toggle toggle)
    {
        // The toggle being switched off also calls this; only the toggle turned on carries the
        // selection.
        if (!toggle.isOn)
            return;
        
        if (toggle.TryGetComponent(out ERoutineCommitmentClass commitmentClass))
        {
            SetCommitmentSelected(commitmentClass.routineCommitment);
        }
        else
        {
            Debug.LogWarning(">>>CommitmentPickerUI: Element doesnt have a ERoutineCommitmentClass component attached.");
        }
    }
}
