/*
 * Base for a spawnable caster that keeps a champion key and a skillshot type. Subclasses fill
 * championValues and then call the base Serialize, which adds these two values and nests the whole
 * buffer as one entry in the caller's dictionary. The get-only virtual properties have no backing
 * value here and return null unless a subclass overrides them.
 */
using System.Collections.Generic;

public class BaseChasingCasterDefinition : IFSSerializable
{
    private const string ENTITY_NAME = "enemy";

    [HideOnConsole]
    public virtual FloatLogaritmic SpawnWeight { get; }
    [HideOnConsole]
    public virtual FloatLogaritmic SkillshotOffsetArea { get; }
    [HideOnConsole]
    public virtual IntLogaritmic MovementSpeed { get; }
    [HideOnConsole]
    public virtual FloatLogaritmic AttackRangeMin { get; }
    [HideOnConsole]
    public virtual FloatLogaritmic AttackRangeMax { get; }

    /// <summary>
    /// Per-instance buffer of this caster's values. Dictionary.Add throws on a key already present,
    /// so a repeated Serialize needs the buffer emptied first, which the subclasses do with Clear.
    /// </summary>
    protected Dictionary<string, object> championValues = new Dictionary<string, object>();

    private ChampionKey championKey;
    public AbilityType skillshotToUse;

    private string _displayName = "";


    public virtual void Serialize(Dictionary<string, object> fs)
    {
        championValues.Add("championKey", championKey.ToString());
        championValues.Add("skillshotToUse", skillshotToUse.ToString());

        // The entry key is "enemy" followed by the display name, or by the champion key's name
        // when no display name was set. For example, key X with no display name gives "enemyX".
        fs.Add(ENTITY_NAME + (_displayName == "" ? championKey.ToString() : _displayName), championValues);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        // Reads from the nested per-caster dictionary handed in by the spawn definition, not the
        // outer one. Enum.Parse throws if the stored text names no member of the enum.
        championKey = (ChampionKey)System.Enum.Parse(typeof(ChampionKey), FSConverter.ToString("championKey", fs));
        skillshotToUse = (AbilityType)System.Enum.Parse(typeof(AbilityType), FSConverter.ToString("skillshotToUse", fs));
    }

    
    public void SetDisplayName(string name)
    {
        _displayName = name;
    }

    public void SetChampionKey(ChampionKey championKey)
    {
        this.championKey = championKey;
    }

    public ChampionKey GetChampionKey()
    {
        return championKey;
    }
}
