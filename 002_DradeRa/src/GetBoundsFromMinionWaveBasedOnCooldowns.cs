/*
 * Behavior Designer getter that picks a minion-wave safe zone by the enemy's cooldowns. OnStart
 * caches both champions' spell casters. OnUpdate uses the Aggressive config when the enemy has no
 * ability off cooldown and the Passive config otherwise, builds that config's box from the wave
 * utilities and writes it to the output.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Getters")]
public class GetBoundsFromMinionWaveBasedOnCooldowns : Action
{
    [Header("Input")]
    public SharedWaveUtilities Utilities;
    public SharedChampionController SelfChampion;
    public SharedChampionController EnemyChampion;

    [Header("Wave Configurations")]
    public MinionWaveConfig Passive;
    public MinionWaveConfig Aggressive;
    /// <summary>
    /// Shows in the inspector which config was used on the last update.
    /// </summary>
    public string chosenDebug = "";
    [Header("Output")]
    public SharedOrientedBox2D BoxOutput;

    private SpellCasterManager _selfCaster;
    private SpellCasterManager _enemyCaster;

    /// <summary>
    /// A champion that is null at start leaves its cached caster unchanged from the previous start.
    /// </summary>
    public override void OnStart()
    {
        if (SelfChampion.Value != null)
            _selfCaster = SelfChampion.Value.SpellCasterManager;

        if (EnemyChampion.Value != null)
            _enemyCaster = EnemyChampion.Value.SpellCasterManager;
    }

    public override TaskStatus OnUpdate()
    {
        bool selfHasReady = HasReadyAbility(_selfCaster);
        bool enemyHasReady = HasReadyAbility(_enemyCaster);

        MinionWaveConfig config = new MinionWaveConfig();
        // A missing enemy caster counts as having nothing ready, so it also leads to Aggressive.
        if (!enemyHasReady)
        {
            config = Aggressive;
            chosenDebug = "Aggressive";
        }
        else
        {
            config = Passive;
            chosenDebug = "Passive";
        }

        BoxOutput.Value = Utilities.Value.GetSafeZoneBox(config.Side, config.Width, config.Height, config.Offset);

        return TaskStatus.Success;
    }

    /// <summary>
    /// Returns true as soon as one non-null ability is off cooldown; a null caster or an empty list
    /// gives false.
    /// </summary>
    private bool HasReadyAbility(SpellCasterManager casterManager)
    {
        if (casterManager == null) return false;
        foreach (var ability in casterManager.GetAllAbilities())
        {
            if (ability != null && !ability.IsOnCooldown)
                return true;
        }
        return false;
    }
}
