// Stand-in for the tweening library's tweens: a tween waits its delay, then moves its value over its duration along
// its ease, on the frame loop's scaled time (or unscaled time with SetUpdate(true)); it fires OnStart, OnComplete and
// OnKill, kills itself when complete, and dies with the GameObject it is linked to. A Sequence places tweens,
// intervals and callbacks on one timeline and plays them as one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public enum ShakeRandomnessMode
    {
        Full,
        Harmonic
    }

    public abstract class Tween
    {
        internal float m_Delay;
        internal float m_Duration;
        internal Ease m_Ease = Ease.OutQuad;
        internal float m_Overshoot = EaseCurves.DefaultOvershoot;
        internal bool m_UnscaledTime;
        internal GameObject m_Link;
        internal bool m_HasLink;
        internal object m_Target;
        internal bool m_Nested;
        internal bool m_AutoKill = true;
        internal TweenCallback m_OnStart, m_OnComplete, m_OnKill;

        private float m_Elapsed;
        private bool m_Playing = true;
        private bool m_Active = true;
        private bool m_StartedUp;
        private bool m_Completed;

        internal Tween()
        {
            TweenRunner.Add(this);
        }

        public bool IsActive()
        {
            return m_Active;
        }

        public bool IsPlaying()
        {
            return m_Active && m_Playing && !m_Completed;
        }

        /// <summary>The duration after the delay.</summary>
        public float Duration(bool includeLoops = true)
        {
            return m_Duration;
        }

        public void Kill(bool complete = false)
        {
            if (!m_Active)
            {
                return;
            }
            if (complete && !m_Completed)
            {
                Goto(m_Delay + m_Duration);
                if (!m_Active)
                {
                    return;
                }
            }
            m_Active = false;
            OnKilled();
            Fire(m_OnKill);
        }

        internal float FullDuration => m_Delay + m_Duration;

        /// <summary>Its linked GameObject or its target component was destroyed (the library's safe mode kills such tweens).</summary>
        internal bool LinkLost => (m_HasLink && m_Link == null) || (m_Target is UnityEngine.Object target && target == null);

        internal void Advance(float deltaTime)
        {
            if (!m_Active || !m_Playing || m_Completed)
            {
                return;
            }
            m_Elapsed += deltaTime;
            Goto(m_Elapsed);
        }

        /// <summary>Moves the tween to a time counted from its start (delay included).</summary>
        internal void Goto(float time)
        {
            if (!m_Active || m_Completed)
            {
                return;
            }
            m_Elapsed = time;
            if (time < m_Delay)
            {
                return;
            }
            if (!m_StartedUp)
            {
                m_StartedUp = true;
                StartUp();
                Fire(m_OnStart);
                if (!m_Active)
                {
                    return;
                }
            }
            float local = Math.Min(time - m_Delay, m_Duration);
            try
            {
                Apply(local);
            }
            catch (Exception e)
            {
                // Like the library's safe mode: a target that went away kills its tween instead of breaking the loop.
                Debug.LogWarning($"[DOTween stand-in] a tween's target failed ({e.Message}); the tween is killed.");
                Kill();
                return;
            }
            if (time - m_Delay >= m_Duration && m_Active)
            {
                m_Completed = true;
                Fire(m_OnComplete);
                if (m_AutoKill && !m_Nested)
                {
                    Kill();
                }
            }
        }

        /// <summary>Takes the start values (first time the tween plays, after its delay).</summary>
        internal virtual void StartUp()
        {
        }

        /// <summary>Sets the value for a time within the duration.</summary>
        internal abstract void Apply(float localTime);

        internal virtual void OnKilled()
        {
        }

        internal float Eased(float localTime)
        {
            return m_Duration <= 0f ? 1f : EaseCurves.Evaluate(m_Ease, localTime / m_Duration, m_Overshoot);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // Like the library's safe mode: a failing callback is logged and the tweens carry on.
                Debug.LogException(e);
            }
        }
    }

    /// <summary>A tween of one value from a start to an end.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }

        /// <summary>Makes the tween go from the given value to its end value, and sets the target to it now.</summary>
        public Tweener From(float fromValue)
        {
            SetFrom(fromValue);
            return this;
        }

        internal abstract void SetFrom(object fromValue);
    }

    /// <summary>A value tween between two values of T.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, float, T> _offset;
        private T _start;
        private T _end;
        private bool _hasFrom;

        /// <summary>
        /// With lerp, the value goes from the start to the end; with offset (shakes and punches), it is the start value
        /// moved by an offset of the normalised time.
        /// </summary>
        public ValueTweener(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, float, T> offset = null)
        {
            m_Target = target;
            _getter = getter;
            _setter = setter;
            _end = end;
            _lerp = lerp;
            _offset = offset;
            m_Duration = Math.Max(0f, duration);
        }

        internal override void StartUp()
        {
            if (!_hasFrom)
            {
                _start = _getter();
            }
        }

        internal override void Apply(float localTime)
        {
            if (_offset != null)
            {
                _setter(_offset(_start, m_Duration <= 0f ? 1f : localTime / m_Duration));
                return;
            }
            _setter(_lerp(_start, _end, Eased(localTime)));
        }

        internal override void SetFrom(object fromValue)
        {
            T from;
            if (fromValue is T same)
            {
                from = same;
            }
            else if (fromValue is float f && typeof(T) == typeof(Vector3))
            {
                from = (T)(object)new Vector3(f, f, f);
            }
            else if (fromValue is float g && typeof(T) == typeof(Vector2))
            {
                from = (T)(object)new Vector2(g, g);
            }
            else
            {
                throw new ArgumentException($"A {typeof(T).Name} tween can't start from a {fromValue?.GetType().Name}.");
            }
            _start = from;
            _hasFrom = true;
            _setter(from);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _tweens = new List<(float, Tween)>();
        private readonly List<(float time, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();
        private readonly HashSet<int> _firedCallbacks = new HashSet<int>();
        private float _lastStart;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        public Sequence Append(Tween tween)
        {
            return Insert(m_Duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(_lastStart, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.m_Nested = true;
            _lastStart = atPosition;
            _tweens.Add((atPosition, tween));
            m_Duration = Math.Max(m_Duration, atPosition + tween.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _lastStart = m_Duration;
            m_Duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(m_Duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            _callbacks.Add((atPosition, callback));
            m_Duration = Math.Max(m_Duration, atPosition);
            return this;
        }

        internal override void Apply(float localTime)
        {
            float time = m_Ease == Ease.Linear ? localTime : Eased(localTime) * m_Duration;
            bool done = localTime >= m_Duration;
            foreach ((float start, Tween tween) in _tweens)
            {
                if (time >= start)
                {
                    tween.Goto(done ? tween.FullDuration : time - start);
                }
            }
            for (int i = 0; i < _callbacks.Count; i++)
            {
                if ((time >= _callbacks[i].time || done) && _firedCallbacks.Add(i))
                {
                    Fire(_callbacks[i].callback);
                }
            }
        }

        internal override void OnKilled()
        {
            foreach ((float _, Tween tween) in _tweens)
            {
                tween.Kill();
            }
        }
    }
}
