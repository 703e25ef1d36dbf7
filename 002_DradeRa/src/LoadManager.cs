/*
 * Picks and spawns the scene's training logic on load. It reads the current training key, finds
 * the matching definition in the `TrainingDefinitions` resource list, and instantiates either that
 * definition's brain prefab or its manager prefab. If the definition has a tutorial, it also
 * starts it. Each missing piece is logged as an error and leads to skipping the rest, or just that
 * spawn.
 */
using UnityEngine;

public class LoadManager : MonoBehaviour
    {
        [SerializeField] private TrainingTutorialLogic _trainingTutorialLogicPrefab;
        [SerializeField] private DebugTools.TrainingDebugger _trainingDebuggerPrefab;
        
        private void Awake()
        {
            string trainingDefinitionName =
                TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey.ToString();

            TrainingDefinitionsList trainingDefinitionList =
                Resources.Load<TrainingDefinitionsList>("TrainingDefinitions");

            if (trainingDefinitionList == null)
            {
                Debug.LogError($">>>{nameof(LoadManager)}: Could not find {nameof(TrainingDefinitionsList)} in Resources");
                return;
            }
            
            TrainingDefinitionSO trainingDefinition =
                trainingDefinitionList.GetTraining(trainingDefinitionName);

            if (trainingDefinition != null)
            {
                TaskModes taskMode = EasingUtil.GetTaskMode(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey);

                // The brain prefab is used only when the definition has a brain for the current
                // task mode and a brain prefab is assigned. Otherwise the manager prefab is used.
                var prefabToSpawn = (trainingDefinition.GetBrain(taskMode) != null && trainingDefinition.BrainPrefab != null) ? 
                    trainingDefinition.BrainPrefab : 
                    trainingDefinition.ManagerPrefab;
                
                if (prefabToSpawn != null)
                {
                    Instantiate(prefabToSpawn);
                }
                else
                {
                    Debug.LogError($">>>{nameof(LoadManager)}: No prefab set for trainingDefinition {trainingDefinitionName}");
                }

                // The tutorial starts only when both this loader's tutorial prefab and the
                // definition's tutorial are set. The training debugger is spawned alongside it.
                if (_trainingTutorialLogicPrefab != null && trainingDefinition.Tutorial != null)
                {
                    var tutorialLogic = Instantiate(_trainingTutorialLogicPrefab);
                    tutorialLogic.StartTutorial(trainingDefinition.Tutorial);
                    Instantiate(_trainingDebuggerPrefab);

                }
            }
            else
            {
                Debug.LogError($">>>{nameof(LoadManager)}: Could not find {nameof(TrainingDefinitionSO)} for trainingDefinition {trainingDefinitionName}");
            }
        }
    }
