/*
 * Reads the current training configuration in Awake and, in Start, deactivates the target object
 * (this object when none is set) if its training source is Custom.
 */
using UnityEngine;

/// <summary>
/// Disables our target if in Custom mode
/// </summary>
public class HideIfCustom : MonoBehaviour
{
    [SerializeField, Tooltip("if left empty target is self")] private GameObject target;
    private TrainingConfigData context;


    void Awake()
    {
        context = TrainingConfig.GetCurrentTrainingData();

        if (target == null)
            target = this.gameObject;
    }

    void Start()
    {
        if (context.trainingSource == TrainingSource.Custom)
            target.gameObject.SetActive(false);
    }
}
