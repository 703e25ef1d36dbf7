/*
 * Toggle set that shows and edits the training's lane. Toggle index i corresponds to (Lane)i, so
 * the array must follow the Lane enum order.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigurationItemLane : BaseConfigurationItem
{
    [SerializeField] private Toggle[] laneToggles;

    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        base.Initialize(trainingConfigData);

        UpdateLaneToggle();
    }
    
    //----------------------------------------------------------------------

    private void UpdateLaneToggle()
    {
        Lane lane = _trainingConfigData.GetLane();

        // Lane.None means the training carries no lane argument. The tile then logs and destroys
        // itself instead of indexing the array.
        if (lane != Lane.None)
        {
            laneToggles[(int)lane].SetIsOnWithoutNotify(true);
        }
        else
        {
            Debug.LogError(">>>ConfigurationItemLane: Training doesn't have argument LANE");
            Destroy(gameObject);
        }
    }

    public void OnLaneToggle(Toggle laneToggle)
    {
        // Calls for a toggle turning off are ignored, so only the newly selected lane is written.
        if (!laneToggle.isOn)
            return;

        for (int i = 0; i < laneToggles.Length; i++)
        {
            if (laneToggles[i] == laneToggle)
            {
                _trainingConfigData.SetLane((Lane)i);
                return;
            }
        }
    }
	
}
