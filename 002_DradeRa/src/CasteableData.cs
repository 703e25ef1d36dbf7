/*
 * Base asset for castable things, holding a sprite, cooldown, casting data and targeting that
 * defaults to enemy minions, champions, dummies and monsters; subclasses supply the name.
 */
using UnityEngine;

public class CasteableData : ScriptableObject
{
    public Sprite abilitySprite;
    public float coolDown;
    public CastingDataSO castingData;

    public CooldownStartType cooldownStartType = CooldownStartType.AFTER_CAST;
    public TargetingData targetingData = new(TargetRelativeToTeam.Enemy,
        ActorType.Minion | ActorType.Champion | ActorType.Dummy | ActorType.Monster);

    public virtual string GetCasteableName()
    {
        return "";
    }
}
