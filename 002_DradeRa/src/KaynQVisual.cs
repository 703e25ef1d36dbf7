/*
 * Shows a visual effect that follows an AbilityDash. A dash start spawns the prefab on the caster,
 * each progress event re-pins it to the dash line and sets its tint alpha from the curve, and the
 * execution-finished event hands it to a fade-out. Only renderers whose shared material has
 * _TintColor are tracked. Their authored tints sit in a parallel list, so alpha always scales the
 * original colour rather than the last value written. A new dash releases any effect still alive
 * before it spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AbilityDash))]
public class KaynQVisual : MonoBehaviour
{
    private const string TINT_COLOR = "_TintColor";

    [SerializeField] private GameObject _vfxPrefab;
    [SerializeField] private Vector3 _localOffset = Vector3.zero;

    [Tooltip("Alpha across the dash: sampled at 0 when it launches and at 1 when it lands. Scales the alpha the effect's materials were authored with, so dropping to 0 before the end has the effect already faded as the caster arrives.")]
    [SerializeField] private AnimationCurve _alphaOverDash = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

    [Tooltip("Seconds spent fading the effect out once the dash resolves, so an interrupted one does not pop.")]
    [SerializeField] private float _fadeOutDuration = 0.35f;

    private AbilityDash _dash;
    private GameObject _instance;
    private MaterialPropertyBlock _properties;
    private readonly List<Renderer> _renderers = new List<Renderer>();
    private readonly List<Color> _authoredTints = new List<Color>();

    private Quaternion _dashRotation = Quaternion.identity;
    private float _alpha;

    private void Awake()
    {
        _dash = GetComponent<AbilityDash>();

        // Without a dash, no event is subscribed and _properties is never created, so none of the
        // other methods run.
        if (!_dash)
        {
            Debug.LogError(">>>KaynQVisual: " + name + " has no AbilityDash to follow.");
            return;
        }

        _properties = new MaterialPropertyBlock();

        _dash.OnDashBegan += Spawn;
        _dash.OnDashProgress += ApplyAlpha;
        _dash.OnExecutionFinished += OnDashResolved;
    }

    private void OnDestroy()
    {
        if (!_dash) return;

        _dash.OnDashBegan -= Spawn;
        _dash.OnDashProgress -= ApplyAlpha;
        _dash.OnExecutionFinished -= OnDashResolved;
    }

    // Parented to the caster, and pinned back onto the dash line on every progress update.
    private void Spawn(Vector3 dashDirection)
    {
        if (!_vfxPrefab) return;

        // Releasing first keeps two effects from sharing the tracking lists; the old effect fades
        // on its own with copies of them.
        Release();

        // Stored so that later pins keep the launch direction even if the caster turns mid-dash.
        // LookRotation needs a non-zero direction.
        _dashRotation = Quaternion.LookRotation(dashDirection, Vector3.up);

        _instance = Instantiate(_vfxPrefab, GetEffectPosition(), _dashRotation, _dash.Owner.transform);

        _renderers.Clear();
        _authoredTints.Clear();

        foreach (var renderer in _instance.GetComponentsInChildren<Renderer>(includeInactive: true))
        {
            var material = renderer.sharedMaterial;
            // Shared materials are only read here. Per-renderer colours go through the property
            // block, so the materials themselves are not changed.
            if (!material || !material.HasProperty(TINT_COLOR)) continue;

            _renderers.Add(renderer);
            _authoredTints.Add(material.GetColor(TINT_COLOR));
        }

        // Progress 0 applies the curve's launch value at once; with the default curve, that is the
        // full authored alpha.
        ApplyAlpha(0f);
    }

    private void ApplyAlpha(float normalizedProgress)
    {
        PinToDashLine();

        // The Max keeps a curve that dips below zero from producing a negative alpha, which would
        // make Mathf.Sqrt return NaN.
        _alpha = Mathf.Max(0f, _alphaOverDash.Evaluate(normalizedProgress));

        SetAlpha(_renderers, _authoredTints, _alpha);
    }

    private void PinToDashLine()
    {
        if (_instance)
            _instance.transform.SetPositionAndRotation(GetEffectPosition(), _dashRotation);
    }

    private Vector3 GetEffectPosition()
    {
        return _dash.Owner.transform.position + _dashRotation * _localOffset;
    }

    // Scales each authored tint's alpha by the square root of the given alpha.
    private void SetAlpha(IReadOnlyList<Renderer> renderers, IReadOnlyList<Color> authoredTints, float alpha)
    {
        // For example, alpha 0.25 gives 0.5, so an authored tint alpha of 0.8 becomes 0.4.
        float linearAlpha = Mathf.Sqrt(alpha);

        for (int i = 0; i < renderers.Count; i++)
        {
            var tint = authoredTints[i];
            tint.a *= linearAlpha;

            // Reading the block first keeps any other properties already set on that renderer,
            // because one block is shared across all of them.
            renderers[i].GetPropertyBlock(_properties);
            _properties.SetColor(TINT_COLOR, tint);
            renderers[i].SetPropertyBlock(_properties);
        }
    }

    private void OnDashResolved(CastOutcome outcome)
    {
        Release();
    }

    // Leaves the caster, fades from the alpha it ended on, and destroys itself.
    private void Release()
    {
        if (!_instance) return;

        _instance.transform.SetParent(null, true);

        // Arrays are copied because the lists are cleared just below and reused by the next spawn.
        StartCoroutine(FadeOut(_instance, _renderers.ToArray(), _authoredTints.ToArray(), _alpha));
        // Destruction is scheduled for the fade's own duration; the instance check in FadeOut then
        // ends the loop.
        Destroy(_instance, _fadeOutDuration);

        _instance = null;
        _renderers.Clear();
        _authoredTints.Clear();
    }

    private IEnumerator FadeOut(GameObject instance, Renderer[] renderers, Color[] authoredTints, float fromAlpha)
    {
        float elapsed = 0f;

        while (elapsed < _fadeOutDuration && instance)
        {
            SetAlpha(renderers, authoredTints, Mathf.Lerp(fromAlpha, 0f, elapsed / _fadeOutDuration));

            yield return null;
            // Elapsed time advances after the yield, so the first frame writes fromAlpha exactly.
            // A zero _fadeOutDuration skips the loop entirely.
            elapsed += Time.deltaTime;
        }
    }
}
