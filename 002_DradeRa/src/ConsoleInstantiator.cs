/*
 * Spawns the console prefab in Start only while config editing is on and the training task is not
 * _MAX, then removes itself.
 */
using UnityEngine;
public class ConsoleInstantiator : MonoBehaviour
{
    public GameObject prefab;

    void Awake()
    {
        if (!TrainingConfig.isEditingConfig 
            || TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingTaskV2 == TrainingTaskV2._MAX)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        Instantiate(prefab);    // Load current trainingmode console
        Destroy(gameObject);
    }
}
