/*
 * Toggle set that edits the training's MINIMAP.POSITION argument. Toggle index i stands for
 * (Minimap)i, both when reading the stored value and when writing a choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigurationItemMinimapPosition : BaseConfigurationItem
{
    [SerializeField] private Toggle[] minimapToggles;

    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        base.Initialize(trainingConfigData);

        UpdateMinimapToggle();
    }

    //----------------------------------------------------------------------

    private void UpdateMinimapToggle()
    {
        // Without the argument, the tile logs and removes itself instead of indexing the toggles.
        if(_trainingConfigData.args.ContainsKey("MINIMAP.POSITION"))
        {
            minimapToggles[(int)_trainingConfigData.args["MINIMAP.POSITION"]].SetIsOnWithoutNotify(true);
        }
        else
        {
            Debug.LogError(">>>ConfigurationItemMinimapPosition: Training doesn't have argument MINIMAP.POSITION");
            Destroy(gameObject);
        }
    }

    public void OnMinimapToggle(Toggle minimapToggle)
    {
        // Calls for a toggle turning off are ignored, so only the newly selected position is
        // stored.
        if (!minimapToggle.isOn)
            return;

        for (int i = 0; i < minimapToggles.Length; i++)
        {
            if (minimapToggles[i] == minimapToggle)
            {
                // The choice is written straight into args, replacing the previous value under the
                // key.
                _trainingConfigData.args["MINIMAP.POSITION"] = (Minimap)i;
                return;
            }
        }
    }
	
}
