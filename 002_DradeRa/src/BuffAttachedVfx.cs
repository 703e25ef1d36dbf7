/*
 * Shows a VFX prefab on the buff owner while the sibling Buff has stacks. It listens to stack
 * changes: a positive count instantiates the effect under a named anchor in the owner's hierarchy
 * (or the owner's root), zero stops emission and destroys the instance once its particles can have
 * faded. Destroying the component detaches it the same way.
 */
using UnityEngine;

[RequireComponent(typeof(Buff))]
public class BuffAttachedVfx : MonoBehaviour
{
    [SerializeField] private GameObject _vfxPrefab;
    [Tooltip("Name of the transform inside the owner's hierarchy the VFX follows. Empty or not found uses the owner's root.")]
    [SerializeField] private string _anchorName = string.Empty;
    [SerializeField] private Vector3 _localOffset = Vector3.zero;
    [SerializeField] private Vector3 _localEulerAngles = Vector3.zero;

    private Buff _buff;
    private GameObject _vfxInstance;

    private void Awake()
    {
        _buff = GetComponent<Buff>();
        // Buff.OnApply assigns the owner before changing stacks, so Owner is already set when the
        // first stack arrives.
        _buff.OnStacksChanged += RefreshVfx;
    }

    private void OnDestroy()
    {
        _buff.OnStacksChanged -= RefreshVfx;
        DetachVfx();
    }

    private void RefreshVfx(int stacks)
    {
        if (stacks > 0)
        {
            AttachVfx();
            return;
        }

        DetachVfx();
    }

    private void AttachVfx()
    {
        // Further stack changes while an instance exists leave it as is.
        if (_vfxInstance) return;
        if (!_vfxPrefab || !_buff.Owner) return;

        _vfxInstance = Instantiate(_vfxPrefab, FindAnchor(_buff.Owner.transform));
        _vfxInstance.transform.localPosition = _localOffset;
        _vfxInstance.transform.localRotation = Quaternion.Euler(_localEulerAngles);
    }

    private void DetachVfx()
    {
        if (!_vfxInstance) return;

        float lifetime = 0f;
        foreach (ParticleSystem ps in _vfxInstance.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            // Uses the longest possible particle start lifetime so particles already emitted can
            // finish before the instance is removed.
            lifetime = Mathf.Max(lifetime, ps.main.startLifetime.constantMax);
        }

        Destroy(_vfxInstance, lifetime);
        // Cleared at once so a new stack can attach a fresh instance while the old one fades.
        _vfxInstance = null;
    }

    private Transform FindAnchor(Transform root)
    {
        if (string.IsNullOrEmpty(_anchorName))
            return root;

        Transform anchor = FindDescendant(root, _anchorName);
        return anchor ? anchor : root;
    }

    /// <summary>
    /// Depth-first search returning the first match in child order, at any depth.
    /// </summary>
    private static Transform FindDescendant(Transform parent, string childName)
    {
        foreach (Transform child in parent)
        {
            if (child.name == childName)
                return child;

            Transform nested = FindDescendant(child, childName);
            if (nested)
                return nested;
        }

        return null;
    }
}
