// Stand-in for the tweening library's engine: a hidden MonoBehaviour that moves every playing tween each frame of the
// frame loop, and forgets killed ones.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    [AddComponentMenu("")]
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _instance;
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static IReadOnlyList<Tween> Tweens => _tweens;

        internal static void Add(Tween tween)
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenRunner>();
            }
            _tweens.Add(tween);
        }

        private void Update()
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (!tween.IsActive() || tween.m_Nested)
                {
                    continue;
                }
                if (tween.LinkLost)
                {
                    tween.Kill();
                    continue;
                }
                tween.Advance(tween.m_UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            _tweens.RemoveAll(t => !t.IsActive());
        }
    }
}
