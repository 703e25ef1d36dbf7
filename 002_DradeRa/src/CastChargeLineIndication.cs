using UnityEngine;

/// <summary>
/// Gives the extra line a channelled cast is drawn with a width over the cast time, swelling from a
/// mere strand to its full breadth so the player sees the cast charging up rather than reading a
/// line that was always the size it is.
///
/// The curve maps cast progress onto the width multiplier directly, so the shape of the charge-up is
/// the curve's to decide rather than something fixed in code.
/// </summary>
public class CastChargeLineIndication : MonoBehaviour, ICastIndication
{
    [SerializeField] LineRenderer _line;

    [SerializeField] float _startWidth = 0.05f;
    [SerializeField] float _endWidth = 0.45f;
    [SerializeField] AnimationCurve _widthOverCast = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    float _castTime;
    float _elapsedTime;

    public void Initialize(CastData castData)
    {
        _castTime = castData.CastTime;
        _elapsedTime = 0f;
        RefreshWidth();
        // The line lives exactly the cast time. A zero cast time removes it after this frame.
        Destroy(gameObject, _castTime);
    }

    void Update()
    {
        _elapsedTime += Time.deltaTime;
        RefreshWidth();
    }

    void RefreshWidth()
    {
        // A zero cast time shows the full width. Otherwise, with the default curve, halfway yields
        // 0.05 + 0.5 × 0.40 = 0.25.
        float progress = _castTime > 0f ? Mathf.Clamp01(_elapsedTime / _castTime) : 1f;
        _line.widthMultiplier = Mathf.Lerp(_startWidth, _endWidth, _widthOverCast.Evaluate(progress));
    }
}
