/*
 * Gives static access to one shared ColorPaletteSO. Initialize stores a given palette, or loads
 * the asset named "ColorPalette" through ResourcesFactory when none is given. GetColor and
 * GetGradient call Initialize lazily and then delegate to that asset. Task colors map three
 * TrainingTaskV2 values to matching color codes.
 */
using UnityEngine;

public static class ColorPalette
{
    private static ColorPaletteSO _colorPalette;

    /// <summary>
    /// Passing a palette replaces any palette stored earlier, and the method can be called again at
    /// any time.
    /// </summary>
    public static void Initialize(ColorPaletteSO palette = null)
    {
        if (palette != null)
        {
            _colorPalette = palette;

            return;
        }

        _colorPalette = ResourcesFactory.Get<ColorPaletteSO>("ColorPalette");
    }

    public static Color GetColor(ColorPaletteSO.ColorCode colorCode)
    {
        if (_colorPalette == null)
        {
            Initialize();
        }

        return _colorPalette.GetColor(colorCode);
    }

    public static Color GetTaskColor(TrainingTaskV2 trainingTask)
    {
        return GetColor(MapTaskToColorCode(trainingTask));
    }

    public static Gradient GetGradient(ColorPaletteSO.GradientCode gradientCode)
    {
        // Like GetColor this initializes the palette lazily on first use.
        if (_colorPalette == null)
        {
            Initialize();
        }

        return _colorPalette.GetGradient(gradientCode);
    }

    /// <summary>
    /// Tasks other than Warmup, Microgame and MicrogamePro fall back to the Primary color code.
    /// </summary>
    private static ColorPaletteSO.ColorCode MapTaskToColorCode(TrainingTaskV2 task)
    {
        return task switch
        {
            TrainingTaskV2.Warmup => ColorPaletteSO.ColorCode.Warmup,
            TrainingTaskV2.Microgame => ColorPaletteSO.ColorCode.Microgame,
            TrainingTaskV2.MicrogamePro => ColorPaletteSO.ColorCode.MicrogamePro,
            _ => ColorPaletteSO.ColorCode.Primary,
        };
    }
}
