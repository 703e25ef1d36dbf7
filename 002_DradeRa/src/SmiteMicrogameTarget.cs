/*
 * Target that notes when its health falls to the smite threshold and how long the player then
 * takes. It reports that time in milliseconds.
 */
using UnityEngine;

public class SmiteMicrogameTarget : Actor
{
   #region DataDefinition

    private bool _inSmiteThreshold;
    
    private int _threshold;

    /// <summary>
    /// Stays at -1 until the threshold is reached, so GetTimeLost returns -1000 for a target that
    /// was never brought that low.
    /// </summary>
    private float _lostTimeSmite = -1;
    
    #endregion
    
   #region Methods

    public void Initialize(ActorSO actorSo, int maxHealth, int threshold)
    {
        outline.UpdateMaterialProperties();
        outline.enabled = false;
        _threshold = threshold;
        SetActor(actorSo);
        SetMaxHealth(maxHealth);
        InitActor(actorSo.keyName, true);
    }

    /// <summary>
    /// Time is added before the threshold check, so the entering frame starts at 0. Example: with a
    /// threshold of 900, health falls to 850, and 0.3 s later GetTimeLost returns 300.
    /// </summary>
    protected override void Update()
    {
        if (_inSmiteThreshold)
        {
            _lostTimeSmite += Time.deltaTime;
        }
        
        if (GetHealth() <= _threshold && !_inSmiteThreshold)
        {
            _inSmiteThreshold = true;
            _lostTimeSmite = 0;
        }
    }

    public override void ToDie()
    {
        base.ToDie();
        AudioManager.instance.PlayEffectUp(0);
    }
    
    #endregion
    
    #region Getters

    public bool InSmiteThreshold()
    {
        return _inSmiteThreshold;
    }
    
    /// <summary>
    /// Negative when smite damage exceeds current health.
    /// </summary>
    public int GetLeftoverHealthAfterDamage(int smiteDamage)
    {
        return GetHealth() - smiteDamage;
    }

    public int GetTimeLost()
    {
        return (int)(_lostTimeSmite * 1000);
    }

    #endregion
}
