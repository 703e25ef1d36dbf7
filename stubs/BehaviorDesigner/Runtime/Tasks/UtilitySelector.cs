// Stand-in for the behaviour-tree plug-in's utility selector: runs the child with the highest utility; when a child
// fails it tries the next best one that has not failed yet, and while a child runs it switches to a child whose utility
// has become higher.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    public class UtilitySelector : Composite
    {
        private readonly HashSet<int> _failed = new HashSet<int>();
        private int _currentChildIndex = -1;
        private TaskStatus _lastStatus = TaskStatus.Inactive;

        public override void OnAwake()
        {
            _failed.Clear();
        }

        public override void OnStart()
        {
            _failed.Clear();
            _lastStatus = TaskStatus.Inactive;
            _currentChildIndex = Best();
        }

        public override int CurrentChildIndex()
        {
            return _currentChildIndex;
        }

        public override bool CanExecute()
        {
            return _lastStatus != TaskStatus.Success && _currentChildIndex >= 0 && _currentChildIndex < children.Count;
        }

        public override void OnChildStarted(int childIndex)
        {
            _currentChildIndex = childIndex;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            _lastStatus = childStatus;
            if (childStatus == TaskStatus.Failure)
            {
                _failed.Add(_currentChildIndex);
                _currentChildIndex = Best();
            }
        }

        public override void OnEnd()
        {
            _failed.Clear();
            _currentChildIndex = -1;
            _lastStatus = TaskStatus.Inactive;
        }

        internal override int SwitchTo(int runningIndex)
        {
            int best = Best();
            if (best < 0 || best == runningIndex || runningIndex < 0 || runningIndex >= children.Count)
            {
                return -1;
            }
            if (children[best].GetUtility() <= children[runningIndex].GetUtility())
            {
                return -1;
            }
            _currentChildIndex = best;
            return best;
        }

        private int Best()
        {
            int best = -1;
            float bestUtility = float.NegativeInfinity;
            for (int i = 0; i < children.Count; i++)
            {
                if (_failed.Contains(i) || children[i] == null)
                {
                    continue;
                }
                float utility = children[i].GetUtility();
                if (best < 0 || utility > bestUtility)
                {
                    best = i;
                    bestUtility = utility;
                }
            }
            return best;
        }
    }
}
