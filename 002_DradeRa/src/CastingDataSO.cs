/*
 * Asset holding one casteable's cast settings: the pawn to spawn, the animation trigger suffix,
 * the sound, the cast time, and the flags SpellCasterManager reads to decide whether a cast may
 * start while already casting or dashing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CastingData", menuName = "ScriptableObjects/Cast/CastingData")]
public class CastingDataSO : ScriptableObject
{
    public CasteablePawnSO casteablePawnData;
    public string animationTriggerExtension;
    public SoundEffects CastSoundEffect;
    /// <summary>
    /// When the caster is busy, a value of zero or less makes SpellCasterManager.StartCasting cast
    /// at once rather than go through the champion controller.
    /// </summary>
    public float castTime;
    public bool rotateInstantly;
    public bool castWithoutIndicating;
    public bool canCastWhileCasting;
    public bool canCastWhileDashing;
    public bool resetAutoAttack;
    public bool pawnAtCastStart;

    // UI feedback and casting feel.
    public bool showCastTime = true;
    public bool rotate = true;
    public bool canFlashWhileCasting = true;
    public bool stopOnCast = true;
    public bool resumeWalkAfterCast = true;
    public bool playAnimationOnCast = true;
}
