using UnityEngine;

/// <summary>
/// The cast indication of a box cast, sized to the box it is drawn on and filled over the cast
/// time; once the cast time is up it holds its completion state briefly and then fades out.
///
/// The state is written through a property block on the telegraph's own material rather than
/// through instances of it.
/// </summary>
public class BoxCastIndicator : MonoBehaviour, ICastIndication
{
    [Tooltip("Renderer drawing the telegraph, on an Abilities/BoxCastTelegraph material.")]
    [SerializeField] Renderer _telegraph;

    [Tooltip("Seconds the telegraph holds its completion colour once the cast time is up.")]
    [SerializeField] float _flashDuration = 0.10f;
    [SerializeField] float _fadeOutDuration = 0.20f;

    static readonly int AREA_SIZE = Shader.PropertyToID("_AreaSize");
    static readonly int PROGRESS = Shader.PropertyToID("_Progress");
    static readonly int COMPLETE = Shader.PropertyToID("_Complete");
    static readonly int FADE = Shader.PropertyToID("_Fade");

    MaterialPropertyBlock _properties;
    IndicatorFollowOwner _followOwner;
    float _castTime;
    float _elapsedTime;
    float _progress;
    float _complete;
    float _fade = 1f;
    float _endingTime = -1f;

    /// <summary>
    /// Without a renderer the indicator destroys itself and stays inert, because Update skips a
    /// null block.
    /// </summary>
    public void Initialize(CastData castData)
    {
        if (!_telegraph)
        {
            Debug.LogError($">>>BoxCastIndicator: {name} has no renderer to draw the telegraph with.");
            Destroy(gameObject);
            return;
        }

        _properties = new MaterialPropertyBlock();
        TryGetComponent(out _followOwner);
        _castTime = castData.CastTime;
        Apply();
    }

    void Update()
    {
        if (_properties == null)
        {
            return;
        }

        if (_endingTime >= 0f)
        {
            UpdateEnding();
            return;
        }

        _elapsedTime += Time.deltaTime;
        // A zero cast time yields full progress at once, so ending starts on the first Update.
        _progress = _castTime > 0f ? Mathf.Clamp01(_elapsedTime / _castTime) : 1f;
        Apply();

        if (_progress >= 1f)
        {
            StartEnding();
        }
    }

    void StartEnding()
    {
        _endingTime = 0f;
        _followOwner?.StopFollowing();
        // Lifetime is flash plus fade, for example 0.1 + 0.2 = 0.3 s after completion.
        Destroy(gameObject, _flashDuration + _fadeOutDuration);
    }

    void UpdateEnding()
    {
        _endingTime += Time.deltaTime;
        _complete = 1f;
        // Fade is held at 1 during the flash, then falls linearly. For example, at 0.2 s with a
        // 0.1 flash and a 0.2 fade it is 1 − 0.5 = 0.5.
        _fade = _fadeOutDuration > 0f
            ? 1f - Mathf.Clamp01((_endingTime - _flashDuration) / _fadeOutDuration)
            : 0f;
        Apply();
    }

    Vector4 GetAreaSize()
    {
        Vector3 size = _telegraph.localBounds.size;
        Vector3 scale = _telegraph.transform.lossyScale;

        // World-space footprint on x and z, since the box lies flat on the ground.
        return new Vector4(size.x * scale.x, size.z * scale.z, 0f, 0f);
    }

    void Apply()
    {
        // Reading the block first keeps any other properties already set on the renderer.
        _telegraph.GetPropertyBlock(_properties);
        _properties.SetVector(AREA_SIZE, GetAreaSize());
        _properties.SetFloat(PROGRESS, _progress);
        _properties.SetFloat(COMPLETE, _complete);
        _properties.SetFloat(FADE, _fade);
        _telegraph.SetPropertyBlock(_properties);
    }
}
