/*
 * Stores designer-set colors and gradients in an editor-created asset, each entry tagged with an
 * enum code. Lookups scan the serialized arrays for the first entry with a matching code. Editing
 * the asset during play mode pushes it into ColorPalette.Initialize, so the running palette picks
 * up the change.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/UI/", fileName = "ColorPalette")]
public class ColorPaletteSO : ScriptableObject
{
    public enum ColorCode
    {
        Primary,
        Secondary,
        Warmup,
        Microgame,
        MicrogamePro,
        Premium,
        Background,
        Accent1,
        Accent2,
        Accent3,
        Accent4,
    }

    public enum GradientCode
    {
        Gradient1,
        Gradient2,
    }

    [System.Serializable]
    private struct ColorElement
    {
        [SerializeField] private ColorCode _colorCode;
        [SerializeField] private Color _color;

        public ColorCode ColorCode => _colorCode;
        public Color Color => _color;
    }

    [System.Serializable]
    private struct GradientElement
    {
        [SerializeField] private Gradient _gradient;
        [SerializeField] private GradientCode _gradientCode;

        public GradientCode GradientCode => _gradientCode;
        public Gradient Gradient => _gradient;
    }


    [SerializeField] private ColorElement[] _colorElements;
    [SerializeField] private GradientElement[] _gradientElements;

    public Color GetColor(ColorCode colorCode)
    {
        // FirstOrDefault on a struct array never returns null. If no entry has the code, the
        // result is a default ColorElement whose Color is (0,0,0,0), transparent black. If two
        // entries share a code, the first one wins.
        return _colorElements.FirstOrDefault(x => x.ColorCode == colorCode).Color;
    }

    public Gradient GetGradient(GradientCode gradientCode)
    {
        // An unmatched code yields a default GradientElement, so the returned Gradient is null.
        // Callers must handle that case.
        return _gradientElements.FirstOrDefault(x => x.GradientCode == gradientCode).Gradient;
    }

    /// <summary>
    /// Unity calls OnValidate in the editor whenever a serialized value changes. Outside play mode
    /// there is no running palette to refresh.
    /// </summary>
    private void OnValidate()
    {
        //Update color palette in the Color Palette instance
        if (Application.isPlaying)
        {
            ColorPalette.Initialize(this);
        }
    }
}
