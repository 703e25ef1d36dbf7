/*
 * Lets the player pick a league rank and, for ranks that have them, a division. It starts from the
 * values stored in PlayerDB.userData and writes both back on save. The division toggles are
 * enabled or disabled together whenever a rank change crosses between ranks with and without
 * divisions.
 */
using System.Collections.Generic;

using UnityEngine.UI;

public class LeagueRankPopUp : PopupParent
{
    public LeagueRankEnumClass[] rankList;
    public Toggle[]              divisionToggles;
    public ToggleGroup           divisionToggleGroup;

    protected LeagueRank _selectedRank;
    /// <summary>
    /// Divisions are 1-based, so division d is divisionToggles[d - 1]; -1 means no division.
    /// </summary>
    protected int        selectedDivision;

    protected virtual void Start()
    {
        UserData userData = PlayerDB.userData;
        if (userData != null)
        {
            _selectedRank    = (LeagueRank)userData.lolRank;
            selectedDivision = userData.lolDivision;
        }

        InitializeRankToggles();
        // This runs before the stored division is restored, so for a rank without divisions
        // selectedDivision becomes -1 and no toggle is switched on.
        UpdateDivisionAvailable(false);
        if (selectedDivision != -1)
        {
            divisionToggles[selectedDivision - 1].isOn = true;
        }

    }

    void InitializeRankToggles() 
    {
        for (int i = 0; i < rankList.Length; i++)
        {
            if (rankList[i].leagueRank == _selectedRank)
            {
                rankList[i].GetComponent<Toggle>().isOn = true;
                break;
            }
        }
       
    }

    void SetDivisionTogglesEnabled(bool enabled)
    {
        for (int i = 0; i < divisionToggles.Length; i++)
        {
            divisionToggles[i].interactable = enabled;
        }
    }

    void UpdateDivisionAvailable(bool forceDivision)
    {
        if (!divisionToggleGroup)
        {
            return;
        }

        if (!CanHaveDivision(_selectedRank))
        {
            divisionToggleGroup.allowSwitchOff = true;
            divisionToggleGroup.SetAllTogglesOff(true);
            SetDivisionTogglesEnabled(false);
            selectedDivision = -1;
        }
        else
        {
            SetDivisionTogglesEnabled(true);
            divisionToggleGroup.allowSwitchOff = false;
            if (forceDivision)
            {
                divisionToggles[0].isOn = true;
            }
        }
    }

    bool CanHaveDivision(LeagueRank rank)
    {
        // Only rank values 1 to 7 have divisions; 0 and values of 8 or more do not.
        return (int)rank < 8 && (int)rank > 0;
    }

    public LeagueRank GetSelectedRank()
    {
        return _selectedRank;
    }

    /// <summary>
    /// Event Function for OnSetRank()
    /// </summary>
    public void OnSetRank(LeagueRankEnumClass rank)
    {
        OnSetRank((int) rank.leagueRank);
    }

    public void OnSetRank(int rank)
    {
        LeagueRank newRank = (LeagueRank) rank;
        if (newRank == _selectedRank)
        {
            return;
        }

        LeagueRank oldSelectedRank = _selectedRank;
        _selectedRank = newRank;

        // The division toggles change only when availability flips. Going from a rank without
        // divisions to one with them forces the first division on, while moving between two ranks
        // that both have divisions keeps the current one.
        if (CanHaveDivision(oldSelectedRank) != CanHaveDivision(_selectedRank))
        {
            UpdateDivisionAvailable(true);
        }
    }

    public void OnSetDivision(int division)
    {
        selectedDivision = division;
    }

    public void OnSaveButton()
    {
        UserData userData = PlayerDB.userData;
        if (userData != null)
        {
            userData.lolRank     = (int) _selectedRank;
            userData.lolDivision = selectedDivision;
            Dictionary<string, object> fieldsToUpdate = new Dictionary<string, object>();
            fieldsToUpdate.Add("lolRank", userData.lolRank);
            fieldsToUpdate.Add("lolDivision", userData.lolDivision);
            // Only the two changed fields are sent, and the popup closes whether or not user data
            // exists.
            PlayerDB.UpdateUserDataFields(fieldsToUpdate);
        }

        PopupsManager.instance.Close();
    }
}
