/*
 * Serializable record describing how one field of one module gets its value: from a constant, a
 * Firestore key or a Blackboard key, with a default value and an enable flag.
 */
using System;
using UnityEngine;

namespace DradeRa
{
    [Serializable]
    public class ValueOverride
    {
        public enum Mode { Constant, Firestore, Blackboard }

        public int moduleIndex;
        public string fieldName;
        public Mode mode;
        public string constantValue;
        public UnityEngine.Object unityObjectValue;
        public string firestoreKey;
        public bool useScaling;
        public string blackboardKey;
        public string defaultValue;
        public bool isEnabled = true;

        /// <summary>
        /// UI / Admin Properties
        /// </summary>
        public bool isLockedForUser = false;
        public string userDisplayLabel;

        /// <summary>
        /// Joins the module index and field name, so index 2 and field "speed" give "2_speed".
        /// </summary>
        public string UniqueKey => $"{moduleIndex}_{fieldName}";
    }
}
