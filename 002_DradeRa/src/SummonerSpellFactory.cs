/*
 * Loads a summoner spell configuration asset from Resources on first use, then instantiates spell
 * prefabs by SpellType under the caster's champion GameObject. AddSummonerSpellToActor also clones
 * the spell's data and wraps the instance in a new SpellSlot. It gives that slot the ID for its
 * type and registers it with the caster. GetSummonerSpell only instantiates.
 */
using System;
using UnityEngine;

public static class SummonerSpellFactory
{
    private static SummonerSpellFactoryConfiguration _factoryConfiguration;
    private static bool _initialized;

    public static BaseSummonerSpell AddSummonerSpellToActor(SpellCasterManager spellCaster, SpellType spellType)
    {
        if (!_initialized)
            Initialize();

        BaseSummonerSpell newSpellInstance = UnityEngine.Object.Instantiate(_factoryConfiguration.GetSpellBySpellType(spellType), spellCaster.ChampionController.gameObject.transform);
        newSpellInstance.CloneSOData();

        SpellSlot spellSlot = new SpellSlot();
        spellSlot.SetInstance(newSpellInstance);
        // The slot ID comes from the spell type, so two spells of one type get the same ID.
        spellSlot.SetSpellSlotID(SpellSlotsHandler.GetSpellSlotID(spellType));
        spellCaster.AddSummonerToSpellSlots(spellSlot);

        return newSpellInstance;
    }

    public static BaseSummonerSpell GetSummonerSpell(SpellCasterManager spellCaster, SpellType spellType)
    {
        if (!_initialized)
            Initialize();

        return UnityEngine.Object.Instantiate(_factoryConfiguration.GetSpellBySpellType(spellType), spellCaster.ChampionController.gameObject.transform);
    }

    private static void Initialize()
    {
        // Loaded from the same Resources folder as the buff configuration.
        _factoryConfiguration = Resources.Load<SummonerSpellFactoryConfiguration>("BuffsFactory/SummonersFactoryConfiguration");
        _factoryConfiguration.Initialize();
        _initialized = true;
    }
}
