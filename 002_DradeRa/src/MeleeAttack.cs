/*
 * Melee hit resolved instantly: after the base setup it applies the owner's attack to the target,
 * plays hit effects on the target's body and destroys itself.
 */
using UnityEngine;

public class MeleeAttack : BaseAttack
{
    [SerializeField] protected VisualSoundEffects _hitEffects;

    protected void Awake()
    {
        // Falls back to an AudioManager clip when no hit clip is set.
        if (_hitEffects.hitAudioClip == null)
            _hitEffects.hitAudioClip = AudioManager.instance.effectClips[2];
    }

    public override void InitializeAttack(Actor owner, Actor target)
    {
        // Must run first so owner and target are set before OnHit uses them.
        base.InitializeAttack(owner, target);
        OnHit();
    }
    
    private void OnHit()
    {
        Debug.Log("Auto Attack - OnHit!");
        _owner.ApplyAttack(_target);

        //Effects on Enemy
        SpawnOnHitEffects();

        Destroy(gameObject);
    }

    private void SpawnOnHitEffects()
    {
        _hitEffects.PlayEffects(_target.GetBodyTransform(), _owner, true);
    }

}
