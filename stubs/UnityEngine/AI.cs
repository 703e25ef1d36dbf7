// Stand-in for Unity's UnityEngine.AI: the whole plane is walkable. NavMesh.SamplePosition answers the point itself,
// NavMesh.Raycast meets nothing, paths are straight lines; a NavMeshAgent walks straight to its destination at its speed
// each frame (turning to face where it goes), and stops within its stopping distance.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum NavMeshObstacleShape { Capsule = 0, Box = 1 }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { m_Corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public struct NavMeshQueryFilter
    {
        public int areaMask { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = areaMask, hit = true };
            return true;
        }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, NavMeshQueryFilter filter)
            => SamplePosition(sourcePosition, out hit, maxDistance, filter.areaMask);
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = areaMask, hit = false };
            return false;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> s_Agents = new List<NavMeshAgent>();
        static bool s_Hooked;

        Vector3 m_Destination;
        bool m_HasPath;
        readonly NavMeshPath m_Path = new NavMeshPath();

        public NavMeshAgent() { if (!s_Hooked) { s_Hooked = true; FrameLoop.EngineUpdate += TickAll; } s_Agents.Add(this); }

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public bool pathPending => false;
        public bool hasPath => m_HasPath;
        public Vector3 velocity { get; set; }
        public Vector3 nextPosition { get; set; }
        public Vector3 destination { get => m_HasPath ? m_Destination : transform.position; set => SetDestination(value); }
        public NavMeshPath path { get { m_Path.m_Corners = m_HasPath ? new[] { transform.position, m_Destination } : new Vector3[0]; return m_Path; } set { if (value != null && value.m_Corners.Length > 0) SetDestination(value.m_Corners[value.m_Corners.Length - 1]); } }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            m_Destination = target;
            m_HasPath = true;
            m_Path.m_Corners = new[] { transform.position, target };
            m_Path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public void ResetPath() { m_HasPath = false; velocity = Vector3.zero; m_Path.ClearCorners(); }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; nextPosition = newPosition; ResetPath(); return true; }
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) => NavMesh.Raycast(transform.position, targetPosition, out hit, areaMask);

        static void TickAll(float dt)
        {
            foreach (var a in s_Agents.ToArray())
            {
                if (a.m_Destroyed || a.m_GameObject == null) { s_Agents.Remove(a); continue; }
                if (a.isActiveAndEnabled) a.Step(dt);
            }
        }

        void Step(float dt)
        {
            if (!m_HasPath || isStopped) { velocity = Vector3.zero; nextPosition = transform.position; return; }
            var pos = transform.position;
            var to = m_Destination - pos;
            to.y = 0f;
            float dist = to.magnitude;
            if (dist <= Math.Max(stoppingDistance, 1e-4f)) { velocity = Vector3.zero; if (stoppingDistance <= 0f) m_HasPath = false; return; }
            float stepLen = Math.Min(speed * dt, dist - Math.Max(0f, stoppingDistance));
            var dir = to / dist;
            velocity = dt > 0f ? dir * (stepLen / dt) : Vector3.zero;
            var next = pos + dir * stepLen;
            if (stoppingDistance <= 0f && stepLen >= dist - 1e-5f) next = new Vector3(m_Destination.x, pos.y, m_Destination.z);
            nextPosition = next;
            if (updatePosition) transform.position = next;
            if (updateRotation && dir.sqrMagnitude > 0f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), angularSpeed * dt);
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 1f;
    }
}
