/*
 * Spawns a visual effect, parented to the ability's owner, whenever the sibling AbilitySkillshot
 * raises its cast event. The effect is sized through a ShapeVisualFitter to the ability's resolved
 * area. Its particle systems are sped up or slowed so that the longest emitter ends with the cast
 * time, or with _fallbackDuration when the cast time is zero or less. The instance is destroyed
 * once that time has passed.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Spawns an area's cast effect when the ability that owns that area starts being cast, sized to
/// the area and given as long as the cast time.
/// </summary>
[RequireComponent(typeof(AbilitySkillshot))]
public class AbilitySkillshotAoEShapeCastVisual : MonoBehaviour
{
    [SerializeField] GameObject _vfxPrefab;
    [SerializeField] Vector3 _localOffset = Vector3.zero;
    [Tooltip("How long the effect lasts when its casting data states no cast time, which is what a stage cast straight by a chain does: nothing else reads that value there.")]
    [SerializeField] float _fallbackDuration = 0.6667f;

    AbilitySkillshot _ability;

    void Awake()
    {
        _ability = GetComponent<AbilitySkillshot>();
        // Subscribed here and removed in OnDestroy, where Unity's bool check skips the ability if
        // it has already been destroyed.
        _ability.AddCallBackOnCastAbility(Spawn);
    }

    void OnDestroy()
    {
        if (_ability)
        {
            _ability.RemoveCallbackOnCastAbility(Spawn);
        }
    }

    void Spawn()
    {
        if (!_vfxPrefab)
        {
            return;
        }

        Transform owner = _ability.Owner.transform;
        // The offset is rotated by the owner, so (0, 0, 1) always lands one unit in front of the
        // owner, whichever way it faces.
        GameObject instance = Object.Instantiate(_vfxPrefab,
            owner.position + owner.rotation * _localOffset, owner.rotation, owner);

        float castTime = _ability.GetCastTime();
        float duration = castTime > 0f ? castTime : _fallbackDuration;

        FitToShape(instance);
        FitToDuration(instance, duration);

        Object.Destroy(instance, duration);
    }

    void FitToShape(GameObject instance)
    {
        AOEPawnShape shape = _ability.GetResolvedShape();
        // A null shape or a missing fitter only logs, and the effect still plays at its authored
        // size.
        if (shape == null)
        {
            Debug.LogError($">>>{name}: {_ability.CasteablePawn} describes no area, so the effect has no hitbox to be sized after.");
            return;
        }

        if (!instance.TryGetComponent(out ShapeVisualFitter fitter))
        {
            Debug.LogError($">>>{name}: {_vfxPrefab.name} carries no {nameof(ShapeVisualFitter)}, so it cannot be sized after the area it stands for.");
            return;
        }

        fitter.Fit(shape);
    }

    void FitToDuration(GameObject instance, float duration)
    {
        ParticleSystem[] systems = instance.GetComponentsInChildren<ParticleSystem>();
        if (systems.Length == 0 || duration <= 0f)
        {
            return;
        }

        // Emitters end at different times, and only the longest decides how long the effect needs.
        float authoredDuration = systems.Max(GetAuthoredDuration);
        if (authoredDuration <= 0f)
        {
            return;
        }

        // For example, emitters that last 2 s with a 0.5 s cast give a ratio of 4, so every system
        // runs four times faster and finishes with the cast.
        float speedRatio = authoredDuration / duration;

        foreach (ParticleSystem system in systems)
        {
            ParticleSystem.MainModule main = system.main;
            main.simulationSpeed *= speedRatio;
        }
    }

    float GetAuthoredDuration(ParticleSystem system)
    {
        var main = system.main;
        // Start delay plus emission duration plus particle lifetime, divided by the current speed:
        // 0.2 + 1 + 0.8 at speed 2 counts as 1 s.
        float authoredDuration = main.startDelayMultiplier + main.duration + main.startLifetimeMultiplier;

        return main.simulationSpeed > 0f ? authoredDuration / main.simulationSpeed : authoredDuration;
    }
}
