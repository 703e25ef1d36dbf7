/*
 * Copies the target color's RGB while keeping the original color's alpha.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static Color FromRGB(this Color originalColor, Color targetColor)
    {
        return new Color(
            targetColor.r,
            targetColor.g,
            targetColor.b,
            originalColor.a
        );
    }
}
