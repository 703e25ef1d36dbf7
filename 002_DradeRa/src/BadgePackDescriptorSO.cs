/*
 * Defines when each part of a badge evolution animation plays, as start and end fractions of the
 * whole reveal. The windows overlap: for example tremble, glow and morph all end at 0.60.
 */
using UnityEngine;

[System.Serializable]
public struct BadgeStep
{
    public float start;   // 0..1 normalized reveal time
    public float end;     // 0..1 normalized reveal time

    public BadgeStep(float start, float end) { this.start = start; this.end = end; }
}

[System.Serializable]
public class BadgeEvolutionTimeline
{
    public BadgeStep wingsOut = new BadgeStep(0.00f, 0.18f);
    public BadgeStep charge   = new BadgeStep(0.15f, 0.60f);
    public BadgeStep tremble  = new BadgeStep(0.28f, 0.60f);
    public BadgeStep glow     = new BadgeStep(0.20f, 0.60f);
    public BadgeStep morph    = new BadgeStep(0.45f, 0.60f);
    /// <summary>
    /// Whoosh and burst both start at 0.60, where charge, tremble, glow and morph end, so the
    /// second phase begins as the first one finishes.
    /// </summary>
    public BadgeStep whoosh   = new BadgeStep(0.60f, 0.78f);
    public BadgeStep burst    = new BadgeStep(0.60f, 0.80f);
    public BadgeStep ring     = new BadgeStep(0.63f, 0.92f);
    public BadgeStep glint    = new BadgeStep(0.80f, 1.00f);
}
