// Stand-in for the tweening library's chained settings and callbacks (SetEase, SetUpdate, SetLink, SetDelay, OnStart,
// OnComplete, OnKill), which hand back the tween they were called on.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.SetEase(ease);
            t.m_Overshoot = overshoot;
            return t;
        }

        /// <summary>With isIndependentUpdate, the tween runs on unscaled time (it ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.m_UnscaledTime = isIndependentUpdate;
            return t;
        }

        /// <summary>Kills the tween when the GameObject is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.m_Link = gameObject;
            t.m_HasLink = gameObject is object;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay < 0f ? 0f : delay;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnKill = action;
            return t;
        }
    }
}
