// Stand-in for the behaviour-tree plug-in's tree component: it runs a copy of its ExternalBehavior's tasks, one tick
// each frame of the frame loop (its Update), and keeps the tree's named variables.
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class Behavior : MonoBehaviour
    {
        private ExternalBehaviorTree _externalBehavior;
        private readonly List<SharedVariable> _variables = new List<SharedVariable>();
        private TaskRunner _runner;
        private bool _startCalled;

        public bool StartWhenEnabled { get; set; } = true;

        public bool RestartWhenComplete { get; set; }

        /// <summary>The tree asset to run. Setting it takes copies of its variables and restarts a running tree.</summary>
        public ExternalBehaviorTree ExternalBehavior
        {
            get => _externalBehavior;
            set
            {
                bool wasRunning = _runner != null;
                DisableBehavior();
                _externalBehavior = value;
                _variables.Clear();
                if (value != null)
                {
                    _variables.AddRange(value.Variables.Where(v => v != null).Select(v => v.Copy()));
                    RestartWhenComplete = value.RestartWhenComplete;
                }
                if (wasRunning)
                {
                    EnableBehavior();
                }
            }
        }

        public SharedVariable GetVariable(string name)
        {
            return _variables.FirstOrDefault(v => v.Name == name);
        }

        /// <summary>Gives the tree's variable of this name the item's value, or adds the item under this name.</summary>
        public void SetVariable(string name, SharedVariable item)
        {
            SharedVariable existing = GetVariable(name);
            if (existing == null)
            {
                item.Name = name;
                _variables.Add(item);
            }
            else if (!ReferenceEquals(existing, item))
            {
                existing.SetValue(item.GetValue());
            }
        }

        public void EnableBehavior()
        {
            if (_runner != null || _externalBehavior == null || _externalBehavior.RootTask == null)
            {
                return;
            }
            _runner = new TaskRunner(this, _externalBehavior.RootTask, _variables);
        }

        public void DisableBehavior()
        {
            if (_runner == null)
            {
                return;
            }
            _runner.Stop();
            _runner = null;
        }

        private void Start()
        {
            _startCalled = true;
            if (StartWhenEnabled)
            {
                EnableBehavior();
            }
        }

        private void OnEnable()
        {
            if (_startCalled && StartWhenEnabled)
            {
                EnableBehavior();
            }
        }

        private void OnDisable()
        {
            DisableBehavior();
        }

        private void OnDestroy()
        {
            DisableBehavior();
        }

        private void Update()
        {
            _runner?.Tick();
        }

        private void OnDrawGizmos()
        {
            _runner?.DrawGizmos();
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}
