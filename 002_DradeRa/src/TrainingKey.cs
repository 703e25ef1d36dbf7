/*
 * Numbers every training with an explicit integer: 0 to 87 are training keys, many paired with a
 * _SURVIVAL twin, _MAX marks the end of that range, and further keys with implicit numbers follow
 * it. The explicit numbers keep each key's integer stable when members are added.
 */
using System;

[Serializable]
public enum TrainingKey
{
    /// <summary>
    /// Unity stores an enum field as its integer, so renumbering a key here changes what already
    /// saved data refers to.
    /// </summary>
    WU0 = 0,
    LH = 1,
    TH = 2,

    AIM_BOOSTER = 3,
    MOUSE_REACTION = 4,
    KEY_REACTION = 5,
    COMPLEX_REACTION = 6,
    VISUAL_PRECISION = 7,

    SKILLSHOOTER = 8,
    SKILL_DODGE = 9,
    DODGE_WARM = 10,

    VISUAL_REACTION = 11,
    AUDIO_REACTION = 12,
    SHOOT_DODGE = 13,

    SHOOTVIVAL_V2 = 14,

    KITING_0 = 15,

    /// <summary>
    /// A survival twin's number is not always its base number plus one: LH is 1 but LH_SURVIVAL is
    /// 19, AIM_BOOSTER is 3 but its twin is 59, and CUSTOM_TESTING (86) sits between 85 and its
    /// twin 87, while the reaction keys and a few microgames have no twin.
    /// </summary>
    SKILLSHOOTER_SURVIVAL = 16,
    SKILL_DODGE_SURVIVAL = 17,
    SHOOT_DODGE_SURVIVAL = 18,

    LH_SURVIVAL = 19,
    TH_SURVIVAL = 20,
    AIM_SIMULATOR = 21,
    AIM_SIMULATOR_SURVIVAL = 22,
    AIM_WARM_UP = 23,
    AIM_WARM_UP_SURVIVAL = 24,

    DODGE_WARMUP = 25,
    DODGE_WARMUP_SURVIVAL = 26,

    FARMING_SIMULATOR = 27,
    FARMING_SIMULATOR_SURVIVAL = 28,

    KITTING_WARMUP = 29,
    KITTING_WARMUP_SURVIVAL = 30,

    FARMING = 31,
    FARMING_SURVIVAL = 32,
    DODGE_WARM_SURVIVAL = 33,
    VISUAL_PRECISION_SURVIVAL = 34,
    WU0_SURVIVAL = 35,
    KITING_0_SURVIVAL = 36,
    KITING_DODGE = 37,
    KITING_DODGE_SURVIVAL = 38,

    DODGE_TOWER_HIT = 39,
    DODGE_TOWER_HIT_SURVIVAL = 40,

    DODGE_LAST_HIT = 41,
    DODGE_LAST_HIT_SURVIVAL = 42,

    OFFENSIVE_KITTING = 43,
    OFFENSIVE_KITTING_SURVIVAL = 44,

    DEFENSIVE_KITING_SIMULATOR = 45,
    DEFENSIVE_KITING_SIMULATOR_SURVIVAL = 46,

    AIM_KITING = 47,
    AIM_KITING_SURVIVAL = 48,

    AIM_LAST_HIT = 49,
    AIM_LAST_HIT_SURVIVAL = 50,

    AIM_TOWER_HIT = 51,
    AIM_TOWER_HIT_SURVIVAL = 52,

    AIM_DODGE_KITTING = 53,
    AIM_DODGE_KITTING_SURVIVAL = 54,

    AIM_DODGE_LASTHIT = 55,
    AIM_DODGE_LASTHIT_SURVIVAL = 56,

    AIM_DODGE_TOWERHIT = 57,
    AIM_DODGE_TOWERHIT_SURVIVAL = 58,
    AIM_BOOSTER_SURVIVAL = 59,
    SHOOTVIVAL_V2_SURVIVAL = 60,
    MICROGAME_TESTING = 61,
    MICROGAME_TESTING_SURVIVAL = 62,

    SPACING_WARMUP = 63,
    SPACING_WARMUP_SURVIVAL = 64,

    SMITE_WARMUP = 65,
    SMITE_WARMUP_SURVIVAL = 66,
    AUTO_SPACING = 67,
    AUTO_SPACING_SURVIVAL = 68,
    DEFENSIVE_KITING = 69,
    DEFENSIVE_KITING_SURVIVAL = 70,

    SPACING_AIM = 71,
    SPACING_AIM_SURVIVAL = 72,

    SMITE_MICROGAME = 73,
    SMITE_MICROGAME_SURVIVAL = 74,

    OFFENSIVE_KITING_MICROGAME = 75,
    OFFENSIVE_KITING_MICROGAME_SURVIVAL = 76,

    SPACING_MICROGAME = 77,
    SPACING_MICROGAME_SURVIVAL = 78,

    SPACING_TOP = 79,
    SPACING_TOP_SURVIVAL = 80,

    PEELING_MICROGAME = 81,
    PEELING_MICROGAME_SURVIVAL = 82,

    LAINING_MICROGAME = 83,
    SMITE_MICROGAME_PRO = 84,

    TEST_FOR_FIRESTORE_SAVING = 85,

    CUSTOM_TESTING = 86,

    TEST_FOR_FIRESTORE_SAVING_SURVIVAL = 87,

    /// <summary>
    /// Implicitly 88, one past the last explicit key 87, so a loop below _MAX covers exactly 0 to
    /// 87; a new key given 88 before it pushes _MAX and every key after it up by one.
    /// </summary>
    _MAX,

    /// <summary>
    /// Keys that only the default arguments name; they come after _MAX, so no loop over the
    /// trainings reaches them.
    /// </summary>
    CHAMPION_COUNTER,
    TURRET_SURVIVAL_CASTLE,
    TURRET_SURVIVAL_THIRD_TOWER,
    MELEE_MINION_TO_LEFT_BUILDING,
    MELEE_MINION_TO_RIGHT_BUILDING,
    BELVETIX_ENTRENAMIENTO_RADAR,
    ULTISURVIVOR,
    CHAMPION_SELECTION,
    BOT_PLAY,
    TURRET_SURVIVAL_FIRST_TOWER,
    VIP_BASE,
    BIG_DRAGON_SURVIVAL,
    RANGED_MINION_TO_BIG_BARON,
    RANGED_MINION_TO_SMALL_BARON,
    MELEE_MINION_TO_SMALL_BARON,
    MELEE_MINION_TO_SMALL_DRAGON,
    RANGED_MINION_TO_SMALL_DRAGON,
    RANGED_MINION_TO_BIG_DRAGON,
    TEST_TRAINING_TEMPLATE,
    SMALL_DRAGON_SURVIVAL,
    SUMMONER_SELECTION,
    PINGS,
    PASSAGEWAY_MELEE_MINION_CENTER,
    PASSAGEWAY_MELEE_MINION_NORTH,
    PASSAGEWAY_WOLF_MONSTER_CENTER,
    CONFIGURABLE_RANGE_ENEMY,
    PASSAGEWAY_RANGED_MINION_CENTER,
    CONFIGURABLE_MELEE_ENEMY,
}
