/*
 * Stores a badge's wing size and colors in an asset. BadgeGradient bundles a Gradient with a draw
 * angle and an optional linear opacity that replaces the gradient's alpha keys. Generate derives
 * every gradient from primary: it makes lighter and darker HSV shifts of it, tints the bottom end
 * toward tint, and writes two-key gradients with full alpha.
 */
using System;
using UnityEngine;

[Serializable]
public class BadgeGradient
{
    [Tooltip("Replaces the gradient's own alpha keys")]
    public bool fadeOpacity;
    public Gradient gradient = new Gradient();
    [Tooltip("Degrees; -90 runs top to bottom, 0 left to right")]
    public float angle = -90f;
    [Range(0, 1)] public float opacityFrom = 1f;
    [Range(0, 1)] public float opacityTo = 1f;
}

[CreateAssetMenu(fileName = "BadgeVisual", menuName = "ScriptableObjects/Progression/BadgeVisual")]
public class BadgeVisualSO : ScriptableObject
{
    private const float SHADE_HUE_SHIFT = 0.029f;
    private const float LIGHT_HUE_SHIFT = 0.025f;

    public BadgeWingSize wingSize = BadgeWingSize.Size1;

    public Color primary = new Color(0.698f, 0.403f, 0.228f);
    [Tooltip("Hue the bottom of every gradient leans towards")]
    public Color tint = new Color(0.55f, 0.7f, 1f);
    [Range(0, 1)] public float tintAmount = 0.3f;

    [Header("Circle")] public BadgeGradient circleOuter = new BadgeGradient();
    public Color circleInner = Color.white;

    [Header("Wings")] public BadgeGradient wingOuter = new BadgeGradient();
    public BadgeGradient wingInner = new BadgeGradient();

    [Header("Generate")] public bool liveGenerate;

    public void Generate()
    {
        // Shift adds the hue offset and multiplies saturation and value, clamped. For light, that
        // is hue +0.025, saturation ×0.86 and value ×1.311 capped at 1.
        Color light = Shift(primary, LIGHT_HUE_SHIFT, 0.86f, 1.311f);
        Color shade = Shift(primary, SHADE_HUE_SHIFT, 1.42f, 0.622f);

        circleInner = primary;
        SetColors(circleOuter, shade, Tinted(light));

        SetColors(wingInner, shade, Tinted(light));
        SetColors(
            wingOuter,
            Shift(light, 0f, 1.293f, 0.99f),
            Tinted(Shift(primary, SHADE_HUE_SHIFT, 1.462f, 0.486f)));
    }

    /// <summary>
    /// delta is the signed hue difference folded into [-0.5, 0.5), so the hue moves the short way
    /// round. Example: hue 0.9 and tint hue 0.1 give delta 0.2; at tintAmount 0.3 the hue becomes
    /// 0.96. Brightness (value) is kept.
    /// </summary>
    private Color Tinted(Color color)
    {
        Color.RGBToHSV(color, out float hue, out float saturation, out float value);
        Color.RGBToHSV(tint, out float tintHue, out float tintSaturation, out _);

        float delta = Mathf.Repeat(tintHue - hue + 0.5f, 1f) - 0.5f;
        return Color.HSVToRGB(
            Mathf.Repeat(hue + delta * tintAmount, 1f),
            Mathf.Lerp(saturation, tintSaturation, tintAmount),
            value);
    }

    private static Color Shift(Color color, float hueShift, float saturation, float value)
    {
        Color.RGBToHSV(color, out float hue, out float s, out float v);
        return Color.HSVToRGB(
            Mathf.Repeat(hue + hueShift, 1f),
            Mathf.Clamp01(s * saturation),
            Mathf.Clamp01(v * value));
    }

    /// <summary>
    /// The key at time 0 is the top color and the key at time 1 the bottom. A null gradient is
    /// replaced first. fadeOpacity and angle are left unchanged.
    /// </summary>
    private static void SetColors(BadgeGradient target, Color top, Color bottom)
    {
        if (target.gradient == null)
        {
            target.gradient = new Gradient();
        }

        target.gradient.mode = GradientMode.Blend;
        target.gradient.SetKeys(
            new[] { new GradientColorKey(top, 0f), new GradientColorKey(bottom, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
    }
}
