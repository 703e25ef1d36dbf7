// Stand-in for the tweening library's shortcuts: DO* extension methods that tween a component's property (position,
// scale, rotation, anchored position, size, colour, alpha, fill), and DOKill for the tweens of a target.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener To(object target, Func<float> getter, Action<float> setter, float end, float duration) =>
            new ValueTweener<float>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);

        private static Tweener To(object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 end, float duration) =>
            new ValueTweener<Vector2>(target, getter, setter, end, duration, Vector2.LerpUnclamped);

        private static Tweener To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) =>
            new ValueTweener<Vector3>(target, getter, setter, end, duration, Vector3.LerpUnclamped);

        private static Tweener To(object target, Func<Color> getter, Action<Color> setter, Color end, float duration) =>
            new ValueTweener<Color>(target, getter, setter, end, duration, Color.LerpUnclamped);

        private static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;

        private static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            To(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            To(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Tweens the local Euler angles, each angle by its shortest way.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                (a, b, t) => new Vector3(Mathf.LerpAngle(a.x, b.x, t), Mathf.LerpAngle(a.y, b.y, t), Mathf.LerpAngle(a.z, b.z, t)));

        /// <summary>
        /// Punches the scale by punch and springs back: vibrato swings over the duration, each swing back elasticity
        /// times as far as the one before it goes out.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, default, duration, null,
                (start, t) => start + punch * PunchCurve(t, vibrato, elasticity));

        internal static float PunchCurve(float t, int vibrato, float elasticity)
        {
            if (t >= 1f)
            {
                return 0f;
            }
            float wave = Mathf.Sin(t * Math.Max(1, vibrato) * Mathf.PI);
            if (wave < 0f)
            {
                wave *= Mathf.Clamp01(elasticity);
            }
            return wave * (1f - t);
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            To(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            To(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(snapping ? Mathf.Round(v) : v, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            To(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Mathf.Round(v) : v), endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            To(target, () => target.sizeDelta, v => target.sizeDelta = Snap(v, snapping), endValue, duration);

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            Func<float, Vector3> offset = DOTween.ShakeOffsets(duration, strength, vibrato, randomness, true, fadeOut);
            return new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), default, duration, null,
                (start, t) => start + (Vector2)offset(t));
        }

        // Alpha, colour and fill

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            To(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            To(target, () => target.color, v => target.color = v, endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration);
    }
}
