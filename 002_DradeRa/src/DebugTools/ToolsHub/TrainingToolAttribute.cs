using System;
using System.Linq;
using DebugTools.Tags;
using Newtonsoft.Json;
using UnityEngine;

namespace DebugTools.ToolsHub
{
    /// <summary>Opt-in registration for a tool's "Open" button in the tools overlay.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TrainingToolAttribute : Attribute
    {
        public int Order { get; }

        /// <summary>
        /// A lower Order number presumably places the tool's button earlier; 100 is the default.
        /// </summary>
        public TrainingToolAttribute(int order = 100)
        {
            Order = order;
        }
    }

    /// <summary>What a tool gets from the hub when its open action is invoked.</summary>
    public class TrainingToolContext
    {
        public TrainingParent trainingParent;
        public TrainingConfigData trainingData;
        public DradeRa.DradeRa brain;
        public TrainingToolsHub hub;
    }
}
