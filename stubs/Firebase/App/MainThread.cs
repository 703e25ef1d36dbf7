// Stand-in helper for the Firebase services' callbacks (auth state changes, document listeners): like the SDK, it
// hands them to the game's main thread later rather than calling them from inside the call that caused them: to the
// caller's SynchronizationContext when there is one, else at the next frame of the Unity stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Firebase
{
    internal static class MainThread
    {
        private static readonly List<Action> _queue = new List<Action>();
        private static bool _hooked;

        public static void Post(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => action(), null);
                return;
            }
            lock (_queue)
            {
                _queue.Add(action);
                if (!_hooked)
                {
                    _hooked = true;
                    FrameLoop.EngineUpdate += Drain;
                }
            }
        }

        private static void Drain(float deltaTime)
        {
            Action[] actions;
            lock (_queue)
            {
                actions = _queue.ToArray();
                _queue.Clear();
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
