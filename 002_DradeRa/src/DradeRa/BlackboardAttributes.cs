using System;
using UnityEngine;

namespace DradeRa
{
    /// <summary>
    /// Use on string fields to enable a searchable selector for Blackboard keys.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BlackboardKeyAttribute : PropertyAttribute
    {
        /// <summary>
        /// A PropertyAttribute, so a Unity property drawer can be bound to fields carrying it.
        /// </summary>
        public BlackboardKeyAttribute() { }
    }

    /// <summary>
    /// Helper attribute for identifying Blackboard events.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field)]
    public class BlackboardEventAttribute : Attribute
    {
        public string DefaultKey { get; private set; }
        public string Label { get; private set; }

        /// <summary>
        /// The label is optional and stays null when omitted.
        /// </summary>
        public BlackboardEventAttribute(string defaultKey, string label = null)
        {
            DefaultKey = defaultKey;
            Label = label;
        }
    }

    /// <summary>
    /// Helps the Editor suggest key names. Does not restrict the key, 
    /// only suggests common keys if the key is empty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BlackboardPublishAttribute : Attribute
    {
        public string DefaultKey { get; private set; }
        public string Label { get; private set; }

        /// <summary>
        /// The label is optional and stays null when omitted.
        /// </summary>
        public BlackboardPublishAttribute(string defaultKey, string label = null)
        {
            DefaultKey = defaultKey;
            Label = label;
        }
    }
}
