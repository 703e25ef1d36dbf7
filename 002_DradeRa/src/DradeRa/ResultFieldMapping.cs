using DradeRa.Modules;
using UnityEngine;

namespace DradeRa
{
    [System.Serializable]
    public class ResultFieldMapping
    {
        /// <summary>
        /// Filled from the fields of the selected component type.
        /// </summary>
        [ResultFieldPath]
        public string targetFieldPath; 

        public ResultOperation operation;

        
       
        /// <summary>
        /// The blackboard key whose value is applied to targetFieldPath through operation.
        /// </summary>
        [BlackboardKey]
        public string sourceKey; 
        
        // NOTE: passthrough mappings should be boardcast TIMES equal to its value
        public bool isEvent = true;
    }
}
