// Stand-in for Unity's main-thread SynchronizationContext: continuations of the game's async methods that were started on
// the thread that runs the frame loop come back to it, and run at the start of the next FrameLoop.Tick (as in Unity, where
// they run once a frame on the main thread). Installed on that thread when it has no context of its own.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback cb, object state)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        readonly int m_Thread = Thread.CurrentThread.ManagedThreadId;

        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == m_Thread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                m_Queue.Enqueue((s => { try { d(s); } finally { done.Set(); } }, state));
                done.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() => this;

        internal void Run()
        {
            int n = m_Queue.Count;
            while (n-- > 0 && m_Queue.TryDequeue(out var item))
            {
                try { item.cb(item.state); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        static MainThreadContext s_Instance;
        internal static void EnsureInstalled()
        {
            if (SynchronizationContext.Current != null) return;
            if (s_Instance == null || s_Instance.m_Thread != Thread.CurrentThread.ManagedThreadId) s_Instance = new MainThreadContext();
            SetSynchronizationContext(s_Instance);
        }
        internal static void RunPending() => s_Instance?.Run();
    }
}
