/*
 * Gives users whose permission value is exactly 99 a key chord that force-ends the running
 * training; for anyone else, or when no TrainingParent is in the scene, the object destroys itself
 * in Awake.
 */
using UnityEngine;

namespace DebugTools
{
    public class TrainingDebugger : MonoBehaviour
    {
        private TrainingParent _trainingParent;

        private void Awake()
        {
            if (PlayerDB.userData.permission != 99)
            {
                Destroy(gameObject);
                return;
            }
            
            _trainingParent = FindObjectOfType<TrainingParent>();

            if (!_trainingParent)
            {
                Destroy(gameObject);
                Debug.LogError(">>>Trainer Debugger didn't find TrainingParent.");
                return;
            }
        }

        private void Update()
        {
            // GetKey is true on every frame the keys stay down, so ForceEndTraining is called
            // again on each of those frames.
            if(Input.GetKey(KeyCode.LeftShift)
               && Input.GetKey(KeyCode.LeftControl)
               && Input.GetKey(KeyCode.LeftAlt)
               && Input.GetKey(KeyCode.K))
            {
                _trainingParent.ForceEndTraining();
            }
        }
    }
}
