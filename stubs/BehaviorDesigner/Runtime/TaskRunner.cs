// Stand-in for the behaviour-tree plug-in's interpreter: it copies a tree's tasks for one BehaviorTree, binds their
// named shared variables to the tree's, and ticks them. A tick runs the root: an action or conditional answers from
// OnUpdate; a parent task runs the child CurrentChildIndex names while CanExecute, hears each child's status in
// OnChildExecuted, and hands on the last one through OverrideStatus. A running child is resumed on the next tick; a
// child that already ended in this tick waits for the next one.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    internal sealed class TaskRunner
    {
        private readonly Behavior _owner;
        private readonly List<SharedVariable> _variables;
        private readonly List<Task> _tasks = new List<Task>();
        private readonly Task _root;
        private int _tick;
        private bool _rootStarted;

        public TaskRunner(Behavior owner, Task root, List<SharedVariable> variables)
        {
            _owner = owner;
            _variables = variables;
            _root = Copy(root);
            foreach (Task task in _tasks)
            {
                task.Bind(owner);
            }
            foreach (Task task in _tasks)
            {
                task.OnAwake();
            }
        }

        public TaskStatus Status { get; private set; } = TaskStatus.Inactive;

        public void Tick()
        {
            _tick++;
            if (_rootStarted && Status != TaskStatus.Running)
            {
                if (!_owner.RestartWhenComplete)
                {
                    return;
                }
            }
            _rootStarted = true;
            Status = Execute(_root);
            if (Status != TaskStatus.Running)
            {
                foreach (Task task in _tasks)
                {
                    task.OnBehaviorComplete();
                }
            }
        }

        public void Stop()
        {
            if (_root.m_Started)
            {
                Abort(_root);
                foreach (Task task in _tasks)
                {
                    task.OnBehaviorComplete();
                }
            }
        }

        public void DrawGizmos()
        {
            foreach (Task task in _tasks)
            {
                task.OnDrawGizmos();
            }
        }

        private TaskStatus Execute(Task task)
        {
            var parent = task as ParentTask;
            if (!task.m_Started)
            {
                task.m_Started = true;
                if (parent != null)
                {
                    parent.m_DefaultIndex = 0;
                    parent.m_DefaultLastStatus = TaskStatus.Inactive;
                    parent.m_LastChildStatus = TaskStatus.Inactive;
                    parent.m_RunningChild = null;
                }
                task.OnStart();
            }

            TaskStatus status = parent != null ? ExecuteParent(parent) : task.OnUpdate();
            if (status != TaskStatus.Running)
            {
                End(task);
            }
            return status;
        }

        private TaskStatus ExecuteParent(ParentTask parent)
        {
            if (parent.m_RunningChild != null)
            {
                Task running = parent.m_RunningChild;
                if (parent.SwitchTo(parent.children.IndexOf(running)) >= 0)
                {
                    parent.m_RunningChild = null;
                    Abort(running);
                }
                else
                {
                    TaskStatus childStatus = Execute(running);
                    if (childStatus == TaskStatus.Running)
                    {
                        return TaskStatus.Running;
                    }
                    parent.m_RunningChild = null;
                    parent.m_LastChildStatus = childStatus;
                    parent.OnChildExecuted(childStatus);
                }
            }

            while (parent.CanExecute())
            {
                int index = parent.CurrentChildIndex();
                if (index < 0 || index >= parent.children.Count || parent.children[index] == null)
                {
                    break;
                }
                Task child = parent.children[index];
                if (child.m_EndedFrame == _tick)
                {
                    return TaskStatus.Running;
                }
                parent.OnChildStarted(index);
                TaskStatus childStatus = Execute(child);
                if (childStatus == TaskStatus.Running)
                {
                    parent.m_RunningChild = child;
                    return TaskStatus.Running;
                }
                parent.m_LastChildStatus = childStatus;
                parent.OnChildExecuted(childStatus);
            }

            TaskStatus last = parent.m_LastChildStatus == TaskStatus.Inactive ? TaskStatus.Success : parent.m_LastChildStatus;
            return parent.OverrideStatus(last);
        }

        private void End(Task task)
        {
            task.m_Started = false;
            task.m_EndedFrame = _tick;
            task.OnEnd();
        }

        private void Abort(Task task)
        {
            if (task is ParentTask parent && parent.m_RunningChild != null)
            {
                Task running = parent.m_RunningChild;
                parent.m_RunningChild = null;
                Abort(running);
            }
            if (task.m_Started)
            {
                End(task);
            }
        }

        private Task Copy(Task source)
        {
            Task copy = source.CloneShallow();
            copy.m_Started = false;
            copy.m_EndedFrame = -1;
            _tasks.Add(copy);
            if (copy is ParentTask parent)
            {
                parent.m_RunningChild = null;
                parent.children = ((ParentTask)source).children.Select(child => child == null ? null : Copy(child)).ToList();
            }

            for (System.Type type = copy.GetType(); type != null && type != typeof(Task); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(SharedVariable).IsAssignableFrom(field.FieldType) && field.GetValue(copy) is SharedVariable variable)
                    {
                        field.SetValue(copy, Bind(variable, field.FieldType));
                    }
                }
            }
            return copy;
        }

        /// <summary>A named variable becomes the tree's variable of that name; an unnamed one becomes the task's own copy.</summary>
        private SharedVariable Bind(SharedVariable variable, System.Type fieldType)
        {
            if (string.IsNullOrEmpty(variable.Name))
            {
                return variable.Copy();
            }
            SharedVariable shared = _variables.FirstOrDefault(v => v.Name == variable.Name);
            if (shared == null || !fieldType.IsInstanceOfType(shared))
            {
                shared = variable.Copy();
                _variables.Add(shared);
            }
            return shared;
        }
    }
}
