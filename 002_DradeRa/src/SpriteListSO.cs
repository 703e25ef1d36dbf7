/*
 * Stores an ordered sprite array whose entries are fetched by integer index, and nests two enums
 * naming champion stats and result sprites.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Sprite List", menuName = "ScriptableObjects/Sprites/SpriteList", order = 1)]
public class SpriteListSO : ScriptableObject
{
    [SerializeField] private Sprite[] spriteList;

    /// <summary>
    /// Ids at or beyond the array length return null instead of reading past the end.
    /// </summary>
    public Sprite GetSprite(int id)
    {
        if (id >= spriteList.Length) { return null; }

        return spriteList[id];
    }

    public int GetSpriteCount()
    {
        return spriteList.Length;
    }

    public enum ChampionStatsEnum
    {
        AttackDamage = 0,
        AttackSpeed = 1,
        ProjectileSpeed = 2,
        AttackRange = 3,
        Health = 4
    }

    /// <summary>
    /// Members take implicit values from 0 upward, so _MAX equals 22, the count of entries before
    /// it.
    /// </summary>
    public enum ResultsSpritesEnum
    {
        Combo,
        Gold,
        Hit,
        LastHit,
        MeleeMinion,
        RangedMinion,
        SiegeMinion,
        Percentage,
        Precision,
        Time,
        Failure,
        ReactionTime,
        AbilitiesShot,
        MouseHit,
        KeyHit,
        Dodge,
        AbilitiesFail,
        ChampionsKilled,
        Attack,
        EnemiesTotal,
        ReactionTimePercentage,
        ShieldedTotal,
        _MAX
    }
}
