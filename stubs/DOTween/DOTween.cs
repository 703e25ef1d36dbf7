// Stand-in for the tweening library's entry points: generic value tweens, sequences, shakes, kills by target, and the
// virtual tweens (eased values, a tweened float, a delayed call).
using System;
using UnityEngine;
using Random = System.Random;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly Random _random = new Random();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(null, getter, setter, endValue, duration, Vector2.LerpUnclamped);
        }

        /// <summary>Shakes a Vector3 around its start value, strength per axis, vibrato shakes a second.</summary>
        public static Tweener Shake(Func<Vector3> getter, Action<Vector3> setter, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool ignoreZAxis = true, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            Func<float, Vector3> offset = ShakeOffsets(duration, strength, vibrato, randomness, ignoreZAxis, fadeOut);
            return new ValueTweener<Vector3>(null, getter, setter, default, duration, null, (start, t) => start + offset(t));
        }

        /// <summary>Kills the tweens of a target (the object a shortcut was called on); returns how many.</summary>
        internal static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween tween in TweenRunner.Tweens.ToArrayCopy())
            {
                if (tween.IsActive() && !tween.m_Nested && Equals(tween.m_Target, targetOrId))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        /// <summary>
        /// The offset of a shake at a normalised time: it jumps to a new random point vibrato times a second (at
        /// randomness 0 it swings back and forth along the strength), easing back to zero at the end when fadeOut.
        /// </summary>
        internal static Func<float, Vector3> ShakeOffsets(float duration, Vector3 strength, int vibrato, float randomness, bool ignoreZAxis, bool fadeOut)
        {
            int steps = Math.Max(1, (int)Math.Round(Math.Max(1, vibrato) * Math.Max(duration, 0.0001f)));
            var points = new Vector3[steps + 1];
            for (int i = 0; i < steps; i++)
            {
                float sign = i % 2 == 0 ? 1f : -1f;
                Vector3 point = strength * sign;
                if (randomness > 0f)
                {
                    float angle = (float)((_random.NextDouble() * 2 - 1) * randomness * Math.PI / 180);
                    point = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, ignoreZAxis ? Vector3.forward : new Vector3(1f, 1f, 1f).normalized) * point;
                    if (ignoreZAxis)
                    {
                        point.z = 0f;
                    }
                }
                float fade = fadeOut ? 1f - (float)i / steps : 1f;
                points[i] = point * fade;
            }
            points[steps] = Vector3.zero;
            return t =>
            {
                float position = Mathf.Clamp01(t) * steps;
                int index = Math.Min(steps - 1, (int)position);
                return Vector3.Lerp(index == 0 ? Vector3.zero : points[index - 1], points[index], position - index) * (t >= 1f ? 0f : 1f);
            };
        }

        private static Tween[] ToArrayCopy(this System.Collections.Generic.IReadOnlyList<Tween> tweens)
        {
            var copy = new Tween[tweens.Count];
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i] = tweens[i];
            }
            return copy;
        }
    }

    public static class DOVirtual
    {
        /// <summary>The value between from and to at the eased fraction of t (0..1).</summary>
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
        {
            return from + (to - from) * EaseCurves.Evaluate(easeType, lifetimePercentage);
        }

        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType, float overshoot)
        {
            return from + (to - from) * EaseCurves.Evaluate(easeType, lifetimePercentage, overshoot);
        }

        /// <summary>Tweens a float from one value to another, handing each value to the callback.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.To(() => value, v => { value = v; onVirtualUpdate(v); }, to, duration);
        }

        /// <summary>Calls back after a delay (unscaled time when ignoreTimeScale).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(ignoreTimeScale);
        }
    }
}
