/*
 * Warmup card that stores the rotation speed under ANGULAR_SPEED and the darkness under
 * WU0.DARKNESS in the training's args. It also opens popup prefab 6 for key setup.
 */
using UnityEngine.UI;

public class TrainingWU0Configuration : TrainingConfigCardParent
{
    public Slider backgroundDarknessSlider;
    public Slider rotationSpeedSlider;
    
    public override void SetTraining(TrainingConfigData trainingConfigData)
    {
        base.SetTraining(trainingConfigData);
    }

    public void OnSliderRotationChanged(float rotation)
    {
        _trainingConfigData.args["ANGULAR_SPEED"] = rotation;
    }

    public void OnBackgroundDarknessChanged(float darkness)
    {
        _trainingConfigData.args["WU0.DARKNESS"] = darkness;
    }

    public void OnOpenWarmupKeysConfiguration()
    {
        PopupsManager.instance.OpenPopUp(MainManager.instance.popupsPrefabs[6], null);
    }
}
