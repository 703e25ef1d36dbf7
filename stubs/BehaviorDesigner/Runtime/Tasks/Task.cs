// Stand-in for the behaviour-tree plug-in's task model: the task base with its overridable steps, actions, conditionals,
// parent tasks (children, child index, status hand-on) and composites. A BehaviorTree runs them (see TaskRunner).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        // Set by the runner while the task is started, and the frame it last ended in.
        internal bool m_Started;
        internal int m_EndedFrame = -1;

        protected GameObject gameObject;
        protected Transform transform;

        public Behavior Owner { get; set; }

        public string FriendlyName { get; set; }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        public virtual void OnConditionalAbort()
        {
        }

        public virtual void OnBehaviorComplete()
        {
        }

        public virtual void OnReset()
        {
        }

        public virtual void OnDrawGizmos()
        {
        }

        /// <summary>How much a utility selector wants this task run; the highest runs.</summary>
        public virtual float GetUtility()
        {
            return 0f;
        }

        protected GameObject GetDefaultGameObject(GameObject go)
        {
            return go == null ? gameObject : go;
        }

        protected static T FindObjectOfType<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }

        protected void StopAllCoroutines()
        {
            Owner.StopAllCoroutines();
        }

        internal Task CloneShallow()
        {
            return (Task)MemberwiseClone();
        }

        internal void Bind(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
            if (string.IsNullOrEmpty(FriendlyName))
            {
                FriendlyName = GetType().Name;
            }
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    /// <summary>
    /// A task with children. Unless a subclass says otherwise, it runs its children in order while they succeed and
    /// hands on the status of the last child it ran.
    /// </summary>
    public abstract class ParentTask : Task
    {
        public List<Task> children = new List<Task>();

        // The default run-in-order state, reset each time the task starts.
        internal int m_DefaultIndex;
        internal TaskStatus m_DefaultLastStatus = TaskStatus.Inactive;
        internal Task m_RunningChild;
        internal TaskStatus m_LastChildStatus = TaskStatus.Inactive;

        public virtual int CurrentChildIndex()
        {
            return m_DefaultIndex;
        }

        public virtual bool CanExecute()
        {
            return m_DefaultIndex < children.Count && m_DefaultLastStatus != TaskStatus.Failure;
        }

        public virtual void OnChildStarted(int childIndex)
        {
        }

        public virtual void OnChildExecuted(TaskStatus childStatus)
        {
            m_DefaultIndex++;
            m_DefaultLastStatus = childStatus;
        }

        public virtual TaskStatus OverrideStatus(TaskStatus status)
        {
            return status;
        }

        /// <summary>Asked each frame while a child runs: the index of a child to switch to instead, or -1.</summary>
        internal virtual int SwitchTo(int runningIndex)
        {
            return -1;
        }
    }

    public abstract class Composite : ParentTask
    {
    }
}
