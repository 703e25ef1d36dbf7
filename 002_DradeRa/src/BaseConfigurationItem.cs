/*
 * Base for configuration UI components; Initialize stores the training data that subclasses then
 * read.
 */
using UnityEngine;

public abstract class BaseConfigurationItem : MonoBehaviour
{
    protected TrainingConfigData _trainingConfigData;

    public virtual void Initialize(TrainingConfigData trainingConfigData)
    {
        _trainingConfigData = trainingConfigData;
    }
}
