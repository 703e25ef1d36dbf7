/*
 * Toggle set that edits the training's map side. The presence of the TEAM argument is checked, the
 * current side is read through GetSide, and toggle index i maps to (MapSide)i.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigurationItemTeam : BaseConfigurationItem
{
    public Toggle[] teamToggles;

    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        base.Initialize(trainingConfigData);

        UpdateTeamToggle();
    }
	
    //-----------------------------------------------------------------------------------

    private void UpdateTeamToggle()
    {
        // Without TEAM, the tile logs and destroys itself rather than selecting a toggle.
        if(_trainingConfigData.args.ContainsKey("TEAM"))
        {
            teamToggles[(int)_trainingConfigData.GetSide()].SetIsOnWithoutNotify(true);
        }
        else
        {
            Debug.LogError(">>>ConfigurationItemTeam: Training doesn't have argument TEAM");
            Destroy(gameObject);
        }
    }

    public void OnTeamToggle(Toggle teamToggle)
    {
        // Calls for a toggle turning off are ignored, so only the newly selected side is written.
        if (!teamToggle.isOn)
            return;

        for (int i = 0; i < teamToggles.Length; i++)
        {
            if (teamToggles[i] == teamToggle)
            {
                _trainingConfigData.SetSide((MapSide)i);
                return;
            }
        }
    }
}
