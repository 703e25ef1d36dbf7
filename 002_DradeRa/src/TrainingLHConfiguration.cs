/*
 * Lane and team card for one training. SetTraining marks the stored toggles, and the toggle
 * callbacks write the chosen index back into args. GetTraining resolves random markers before
 * handing the data out.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingLHConfiguration : TrainingConfigCardParent
{
    public Toggle[] laneToggles;
    public Toggle[] startingPositionToggles;
    
    public override void SetTraining(TrainingConfigData trainingConfigData)
    {
        base.SetTraining(trainingConfigData);
        
        // Both keys must exist and be in range. Setting without notify keeps the toggle callbacks
        // from writing the values back.
        laneToggles[(int) _trainingConfigData.args["LANE"]].SetIsOnWithoutNotify(true);
        startingPositionToggles[(int) _trainingConfigData.args["TEAM"]].SetIsOnWithoutNotify(true);
    }

    public override TrainingConfigData GetTraining()
    {
        // Mutates the shared data, so a random lane or team is drawn once and then kept.
        BuildRandomTrainings();
        
        return _trainingConfigData;
    }

    private void BuildRandomTrainings()
    {
        // Lane.MaxLanes becomes 0 to 2 and a TEAM of 2 becomes 0 or 1, since Random.Range on ints
        // excludes its upper bound.
        if(_trainingConfigData.args.ContainsKey("LANE") && (Lane)_trainingConfigData.args["LANE"]== Lane.MaxLanes)
        {
            _trainingConfigData.args["LANE"] = Random.Range(0,3);
        }
        
        if(_trainingConfigData.args.ContainsKey("TEAM") && (int)_trainingConfigData.args["TEAM"]== 2)
        {
            _trainingConfigData.args["TEAM"] = Random.Range(0,2);
        }
    }
    
    
    #region UI Callbacks
 
    
    public void OnLaneToggle(Toggle laneToggle)
    {
        if (!laneToggle.isOn)
        {
            return;
        }
        
        for (int i = 0; i < laneToggles.Length; ++i)
        {
            if (laneToggles[i] == laneToggle)
            {
                _trainingConfigData.args["LANE"] = i;
                return;
            }
        }
    }
    
    public void OnFieldToggle(Toggle fieldToggle)
    {
        if (!fieldToggle.isOn)
        {
            return;
        }
        
        for (int i = 0; i < startingPositionToggles.Length; ++i)
        {
            if (startingPositionToggles[i] == fieldToggle)
            {
                _trainingConfigData.args["TEAM"] = i;
                return;
            }
        }
    }
    
    #endregion
}
