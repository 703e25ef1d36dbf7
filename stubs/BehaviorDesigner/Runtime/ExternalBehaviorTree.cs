// Stand-in for the behaviour-tree plug-in's tree asset: a root task and named variables, built by the host in code
// (there is no editor to author one). Each BehaviorTree that uses it runs its own copy of the tasks.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class ExternalBehaviorTree : ScriptableObject
    {
        /// <summary>The tree's root task (host-built).</summary>
        public Task RootTask;

        /// <summary>The tree's named variables; a tree that uses the asset starts with copies of them.</summary>
        public List<SharedVariable> Variables = new List<SharedVariable>();

        /// <summary>Whether a tree using the asset starts again when its root ends.</summary>
        public bool RestartWhenComplete;
    }
}
