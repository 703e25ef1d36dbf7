/*
 * Holds only compile-time string constants, loosely grouped by blank lines and a few comments:
 * object and asset names, champion names, short lowercase codes, obstacle names, module and
 * strategy names, and values that spell TrainingKey members. Because they are const, each value is
 * copied into the code that uses it at compile time, so it can serve as a switch case label or
 * attribute argument, and callers in other assemblies keep an old value until rebuilt. Values are
 * matched letter for letter, so spaces, case and underscores inside them matter.
 */
using UnityEngine;

public static class ResourcesConst
{
    /// <summary>
    /// Resources folder that store all the non loaded games gameObjects that will be showed on screen.
    /// </summary>
    /// <remarks>Non permanent gameObjects will be asynchronously loaded and removed from memory on changing scenes.</remarks>
    public const string DUMMY = "Dummy";
    /// <summary>
    /// The value is the constant name in PascalCase with underscores removed; most constants below
    /// follow the same pattern, and the exceptions are marked where they occur.
    /// </summary>
    public const string SIMPLE_AIM_DUMMY = "SimpleAimDummy";


    /// <summary>
    /// Five values in alphabetical order, from AggroIndicatorMinion to SelectionLowPriority.
    /// </summary>
    public const string AGGRO_INDICATOR_MINION = "AggroIndicatorMinion";
    public const string HEALTH_BAR_ANCHOR = "HealthBarAnchor";
    public const string PATH_FINDER = "PathFinder";
    public const string SELECTION_HIGH_PRIORITY = "SelectionHighPriority";
    public const string SELECTION_LOW_PRIORITY = "SelectionLowPriority";


    /// <summary>
    /// After the minion health bar come Chaos and Order pairs for caster, siege and soldier
    /// minions, six values in alphabetical order.
    /// </summary>
    public const string HEALTH_BAR_MINION = "HealthBarMinion";
    public const string MINION_CASTER_CHAOS = "MinionCasterChaos";
    public const string MINION_CASTER_ORDER = "MinionCasterOrder";
    public const string MINION_SIEGE_CHAOS = "MinionSiegeChaos";
    public const string MINION_SIEGE_ORDER = "MinionSiegeOrder";
    public const string MINION_SOLDIER_CHAOS = "MinionSoldierChaos";
    public const string MINION_SOLDIER_ORDER = "MinionSoldierOrder";

    /// <summary>
    /// HEALTH_BAR_NASHOR further down is a separate value, HealthBarNashor, distinct from this epic
    /// monster bar.
    /// </summary>
    public const string HEALTH_BAR_EPIC_MONSTER = "HealthBarEpicMonster";
    public const string NASHOR = "Nashor";

    /// <summary>
    /// Enemy and Friend variants share the TowerDefender prefix and differ only in the suffix.
    /// </summary>
    public const string TOWER_DEFENDER_ENEMY = "TowerDefenderEnemy";
    public const string TOWER_DEFENDER_FRIEND = "TowerDefenderFriend";


    /// <summary>
    /// Mixed block: values ending in BT, plus BillingMode, CopyFrom and two factory configurations,
    /// followed by the first champion names.
    /// </summary>
    public const string BILLING_MODE = "BillingMode";
    public const string ALL_IN_BT = "AllInBT";
    public const string CAST_AND_DIE_BT = "CastAndDieBT";
    /// <summary>
    /// ComplexAllinBT writes Allin with a lowercase i, unlike AllInBT above, so the two spellings
    /// are not interchangeable.
    /// </summary>
    public const string COMPLEX_ALLIN_BT = "ComplexAllinBT";
    public const string COMPLEX_TRADER_BT = "ComplexTraderBT";
    public const string COPY_FROM = "CopyFrom";
    public const string DEFENSIVE_POSITIONING_BT = "DefensivePositioningBT";
    public const string DODGE_SKILL_SHOT_BT = "DodgeSkillShotBT";
    public const string FLASH_SMITE_BT = "FlashSmiteBT";
    public const string KEEP_ATTACKING_BT = "KeepAttackingBT";
    public const string POKE_BT = "PokeBT";
    /// <summary>
    /// Two factory configuration names, buffs and summoners, sit between the BT values and the
    /// champion names.
    /// </summary>
    public const string BUFFS_FACTORY_CONFIGURATION = "BuffsFactoryConfiguration";
    public const string SUMMONERS_FACTORY_CONFIGURATION = "SummonersFactoryConfiguration";
    /// <summary>
    /// Champion names run alphabetically from Ahri to Caitlyn here and resume at Darius after the
    /// display entries, so a new name fits by its first letter into one of the two runs.
    /// </summary>
    public const string AHRI = "Ahri";
    public const string APHELIOS = "Aphelios";
    public const string ASHE = "Ashe";
    public const string BLITZCRANK = "Blitzcrank";
    public const string BRAND = "Brand";
    public const string BRAUM = "Braum";
    public const string CAITLYN = "Caitlyn";


    /// <summary>
    /// Display and bar values placed between the two champion runs; the two HealthBar values share
    /// the prefix used for minion and epic monster bars above.
    /// </summary>
    public const string ABILITY_BOX_CHAMPION = "AbilityBoxChampion";
    public const string ATTACK_AREA = "AttackArea";
    public const string HEALTH_BAR_CHAMPION = "HealthBarChampion";
    public const string HEALTH_BAR_NASHOR = "HealthBarNashor";
    public const string MELEE_RANGE_DISPLAY = "MeleeRangeDisplay";
    public const string PATIENCE_BAR = "PatienceBar";
    public const string RANGED_RANGE_DISPLAY = "RangedRangeDisplay";
    public const string RANGED_RANGE_DISPLAY_OUTLINE = "RangedRangeDisplayOutline";

    /// <summary>
    /// Second champion run, alphabetical from Darius to Zyra.
    /// </summary>
    public const string DARIUS = "Darius";
    public const string DIANA = "Diana";
    public const string DRAVEN = "Draven";
    public const string EKKO = "Ekko";
    public const string ELISE = "Elise";
    public const string EZREAL = "Ezreal";
    public const string FIORA = "Fiora";
    public const string GAREN = "Garen";
    public const string GRAVES = "Graves";
    public const string GWEN = "Gwen";
    public const string IRELIA = "Irelia";
    public const string JANNA = "Janna";
    /// <summary>
    /// Multi-word names join their parts with no space or apostrophe, as in JarvanIV, KaiSa, KogMaw
    /// and LeBlanc, and an ordinal comparison needs this exact casing.
    /// </summary>
    public const string JARVAN_IV = "JarvanIV";
    public const string JAYCE = "Jayce";
    public const string JHIN = "Jhin";
    public const string JINX = "Jinx";
    public const string KAI_SA = "KaiSa";
    public const string KALISTA = "Kalista";
    public const string KARMA = "Karma";
    public const string KARTHUS = "Karthus";
    public const string KATARINA = "Katarina";
    public const string KAYN = "Kayn";
    public const string KOG_MAW = "KogMaw";
    public const string LE_BLANC = "LeBlanc";
    public const string LEE_SIN = "LeeSin";
    public const string LEONA = "Leona";
    public const string LUCIAN = "Lucian";
    public const string LUX = "Lux";
    public const string MALPHITE = "Malphite";
    public const string MISS_FORTUNE = "MissFortune";
    public const string MORGANA = "Morgana";
    public const string NAUTILUS = "Nautilus";
    public const string NIDALEE = "Nidalee";
    public const string NILAH = "Nilah";
    public const string PANTHEON = "Pantheon";
    public const string PYKE = "Pyke";
    public const string QIYANA = "Qiyana";
    public const string RAKAN = "Rakan";
    public const string RIVEN = "Riven";
    public const string RYZE = "Ryze";
    public const string SAMIRA = "Samira";
    public const string SENNA = "Senna";
    public const string SERAPHINE = "Seraphine";
    public const string SHEN = "Shen";
    public const string SIVIR = "Sivir";
    public const string SONA = "Sona";
    public const string SYLAS = "Sylas";
    public const string SYNDRA = "Syndra";
    public const string TALON = "Talon";
    public const string THRESH = "Thresh";
    public const string TRISTANA = "Tristana";
    public const string TWISTED_FATE = "TwistedFate";
    public const string TWITCH = "Twitch";
    public const string VARUS = "Varus";
    public const string VAYNE = "Vayne";
    public const string VI = "Vi";
    public const string VIEGO = "Viego";
    public const string XAYAH = "Xayah";
    public const string XERATH = "Xerath";
    public const string XIN_ZHAO = "XinZhao";
    public const string YASUO = "Yasuo";
    public const string YONE = "Yone";
    public const string ZERI = "Zeri";
    public const string ZIGGS = "Ziggs";
    public const string ZILEAN = "Zilean";
    public const string ZOE = "Zoe";
    public const string ZYRA = "Zyra";
    /// <summary>
    /// ContentCreatorFactory closes the champion run but is not a champion name.
    /// </summary>
    public const string CONTENT_CREATOR_FACTORY = "ContentCreatorFactory";
    /// <summary>
    /// These two values are lowercase with an underscore, unlike the PascalCase values around them.
    /// </summary>
    public const string COUNTRY_EN = "country_en";
    public const string COUNTRY_ES = "country_es";


    /// <summary>
    /// Nine lowercase two-letter values in alphabetical order; each constant name is its value in
    /// capitals.
    /// </summary>
    public const string CH = "ch";
    public const string DE = "de";
    public const string EN = "en";
    public const string ES = "es";
    public const string FR = "fr";
    public const string KR = "kr";
    public const string PL = "pl";
    public const string TR = "tr";
    public const string VN = "vn";


    //Resources folder that contains every notification that shows on screen.
    public const string NOTIFICATIONS = "Notifications";


    /// <summary>
    /// Twenty-one obstacle values in alphabetical order, all starting with Obstacle; Bot, Mid and
    /// Top each have Blue and Red variants.
    /// </summary>
    public const string OBSTACLE = "Obstacle";
    public const string OBSTACLE_BARON_PIT = "ObstacleBaronPit";
    public const string OBSTACLE_BOT = "ObstacleBot";
    public const string OBSTACLE_BOT_BLUE = "ObstacleBotBlue";
    public const string OBSTACLE_BOT_RED = "ObstacleBotRed";
    public const string OBSTACLE_CIRCLE_MID = "ObstacleCircleMid";
    public const string OBSTACLE_CURVED = "ObstacleCurved";
    public const string OBSTACLE_DEEP_BOT = "ObstacleDeepBot";
    public const string OBSTACLE_EXTENDED_BOT = "ObstacleExtendedBot";
    public const string OBSTACLE_EXTENDED_MID = "ObstacleExtendedMid";
    public const string OBSTACLE_EXTENDED_TOP = "ObstacleExtendedTop";
    public const string OBSTACLE_JUNGLE_TOP = "ObstacleJungleTop";
    public const string OBSTACLE_LINE_MID = "ObstacleLineMid";
    public const string OBSTACLE_MID = "ObstacleMid";
    public const string OBSTACLE_MID_BLUE = "ObstacleMidBlue";
    public const string OBSTACLE_MID_RED = "ObstacleMidRed";
    public const string OBSTACLE_SMALL = "ObstacleSmall";
    public const string OBSTACLE_SQUARE_MID = "ObstacleSquareMid";
    public const string OBSTACLE_TOP = "ObstacleTop";
    public const string OBSTACLE_TOP_BLUE = "ObstacleTopBlue";
    public const string OBSTACLE_TOP_RED = "ObstacleTopRed";


    //Resources folder that contains the ScriptableObjects
    public const string RESOURCES_DATA_SO = "ResourcesDataSO";
    /// <summary>
    /// Six configuration and panel values, each the PascalCase form of its constant name.
    /// </summary>
    public const string SPELL_ICONS = "SpellIcons";
    public const string AIM_TARGET_CONFIG = "AimTargetConfig";
    public const string ATTACK_RANGE_DISPLAY_CONFIG = "AttackRangeDisplayConfig";
    public const string GREEN_DISPLAY_CONFIG = "GreenDisplayConfig";
    public const string MOVEMENT_RESTRICTION_CONFIG = "MovementRestrictionConfig";
    public const string RELEVANT_POSITIONS_CONTAINER = "RelevantPositionsContainer";
    public const string TRAINING_TOOLS_HUB_PANEL = "TrainingToolsHubPanel";


    /// <summary>
    /// This value starts lowercase and contains a space, so it cannot be rebuilt by capitalising
    /// the constant name.
    /// </summary>
    public const string AIMTEST = "aim test";
    public const string AIM_ABILITY_SETUP = "AimAbilitySetup";
    public const string AIM_DODGE_SCORE_STRATEGY = "AimDodgeScoreStrategy";
    /// <summary>
    /// The double underscore in the name becomes a single underscore before Training in the value.
    /// </summary>
    public const string AIM_DODGE_DRADERA__TRAINING = "AimDodgeDradeRa_Training";
    public const string AIM_MICROGAME_SCORE_STRATEGY = "AimMicrogameScoreStrategy";
    public const string CIRCULAR_PROGRESSIVE_SPAWNER = "CircularProgressiveSpawner";
    public const string CUSTOM_DRADERA = "CustomDradeRa";
    public const string DEFENSIVE_KITING_SCORE_STRATEGY = "DefensiveKitingScoreStrategy";
    public const string DODGE_MICROGAME_SCORE_STRATEGY = "DodgeMicrogameScoreStrategy";


    /// <summary>
    /// Values here are in alphabetical order and most end in TModule; HUDTEST_TMODULE holds the
    /// mixed-case HUDTestTModule.
    /// </summary>
    public const string AIM_SCORING_TMODULE = "AimScoringTModule";
    public const string ATTACK_STATS_TMODULE = "AttackStatsTModule";
    public const string CHASING_MELEE_STRATEGY = "ChasingMeleeStrategy";
    public const string DODGE_TRACKER_TMODULE = "DodgeTrackerTModule";
    public const string EVENT_MISTAKE_TMODULE = "EventMistakeTModule";
    public const string EVENT_SCORING_TMODULE = "EventScoringTModule";
    public const string HUDTEST_TMODULE = "HUDTestTModule";
    public const string IDLE_COUNTER_TMODULE = "IdleCounterTModule";
    public const string LIVES_TMODULE = "LivesTModule";
    public const string MISTAKE_FEEDBACK_TMODULE = "MistakeFeedbackTModule";
    public const string MISTAKE_TMODULE = "MistakeTModule";
    public const string OBSTACLE_TMODULE = "ObstacleTModule";
    public const string PLAYER_ABILITY_TMODULE = "PlayerAbilityTModule";
    public const string PLAYER_TMODULE = "PlayerTModule";
    /// <summary>
    /// A spawner value placed alphabetically among the TModule values; CircularProgressiveSpawner
    /// is in the block above.
    /// </summary>
    public const string POINT_BASED_PROGRESSIVE_SPAWNER = "PointBasedProgressiveSpawner";
    public const string ROUNDS_TMODULE = "RoundsTModule";
    public const string SMART_ACTOR_TMODULE = "SmartActorTModule";
    public const string SMART_CHAMPION_TMODULE = "SmartChampionTModule";
    public const string SMART_MINION_TMODULE = "SmartMinionTModule";
    public const string SMART_MONSTER_TMODULE = "SmartMonsterTModule";
    public const string SMITE_TIMER_TMODULE = "SmiteTimerTModule";
    public const string TEST_TMODULE = "TestTModule";
    public const string TIMER_TMODULE = "TimerTModule";
    public const string TRAINING_LIFECYCLE_TMODULE = "TrainingLifecycleTModule";

    /// <summary>
    /// These three values contain spaces and irregular case, such as the lowercase p in Square
    /// points, so each must be copied exactly.
    /// </summary>
    public const string CIRCLE_POINTES = "Circle Pointes";
    public const string SMITE_SPAWNS = "Smite Spawns";
    public const string SQUAREPOINTS = "Square points";


    public const string REAIM = "Reaim";
    public const string SHOOTVIVAL_BRAIN = "ShootvivalBrain";
    public const string SHOOTVIVAL_BRAIN_SURVIVAL = "ShootvivalBrainSurvival";
    public const string SHOOTVIVAL_SCORE_STRATEGY = "ShootvivalScoreStrategy";
    /// <summary>
    /// Here the value does not spell the constant name, so trace this one by its value rather than
    /// by its name.
    /// </summary>
    public const string AIM_TRAINING_BRAIN2 = "AimDradeRa2";
    /// <summary>
    /// Name and value both spell Mircogame, so a search for Microgame will not find this constant.
    /// </summary>
    public const string SMITE_MIRCOGAME_PRO_SCORE_STRATEGY = "SmiteMircogameProScoreStrategy";
    public const string SMITE_DRADERA = "SmiteDradeRa";
    /// <summary>
    /// Double underscores in the name stand for single underscores in the value, which ends in
    /// _BRAIN, unlike the matching constant in the next block.
    /// </summary>
    public const string TEST__FOR__FIRESTORE__SAVING__BRAIN = "TEST_FOR_FIRESTORE_SAVING_BRAIN";
    public const string TEST_DRADERA = "TestDradeRa";
    public const string TEST_DRADERA_FOR_EDITOR = "TestDradeRaForEditor";
    public const string DRADERA = "DradeRa";


    /// <summary>
    /// Each value in this block spells a TrainingKey member name exactly, for example AIM__BOOSTER
    /// holds AIM_BOOSTER, TrainingKey value 3; the double underscores exist only in the constant
    /// names, and no _SURVIVAL key has a constant here.
    /// </summary>
    public const string AIM__BOOSTER = "AIM_BOOSTER";
    public const string AIM__DODGE__KITTING = "AIM_DODGE_KITTING";
    public const string AIM__DODGE__LASTHIT = "AIM_DODGE_LASTHIT";
    public const string AIM__DODGE__TOWERHIT = "AIM_DODGE_TOWERHIT";
    public const string AIM__KITING = "AIM_KITING";
    public const string AIM__LAST__HIT = "AIM_LAST_HIT";
    public const string AIM__SIMULATOR = "AIM_SIMULATOR";
    public const string AIM__TOWER__HIT = "AIM_TOWER_HIT";
    public const string AIM__WARM__UP = "AIM_WARM_UP";
    public const string AUDIO__REACTION = "AUDIO_REACTION";
    public const string AUTO__SPACING = "AUTO_SPACING";
    public const string COMPLEX__REACTION = "COMPLEX_REACTION";
    public const string CUSTOM__TESTING = "CUSTOM_TESTING";
    public const string DEFENSIVE__KITING = "DEFENSIVE_KITING";
    public const string DEFENSIVE__KITING__SIMULATOR = "DEFENSIVE_KITING_SIMULATOR";
    public const string DODGE__LAST__HIT = "DODGE_LAST_HIT";
    public const string DODGE__TOWER__HIT = "DODGE_TOWER_HIT";
    /// <summary>
    /// DODGE__WARM and DODGE__WARMUP are different keys, 10 and 25 in TrainingKey, so neither
    /// stands for the other.
    /// </summary>
    public const string DODGE__WARM = "DODGE_WARM";
    public const string DODGE__WARMUP = "DODGE_WARMUP";
    public const string FARMING = "FARMING";
    public const string FARMING__SIMULATOR = "FARMING_SIMULATOR";
    public const string KEY__REACTION = "KEY_REACTION";
    /// <summary>
    /// KITING_0 keeps a single underscore in its name because its value KITING_0 has one before the
    /// digit.
    /// </summary>
    public const string KITING_0 = "KITING_0";
    public const string KITING__DODGE = "KITING_DODGE";
    public const string KITTING__WARMUP = "KITTING_WARMUP";
    public const string LAINING__MICROGAME = "LAINING_MICROGAME";
    /// <summary>
    /// Short values LH, TH and WU0 are used as they stand; WU0 is TrainingKey value 0.
    /// </summary>
    public const string LH = "LH";
    public const string MICROGAME__TESTING = "MICROGAME_TESTING";
    public const string MOUSE__REACTION = "MOUSE_REACTION";
    public const string OFFENSIVE__KITING__MICROGAME = "OFFENSIVE_KITING_MICROGAME";
    public const string OFFENSIVE__KITTING = "OFFENSIVE_KITTING";
    public const string PEELING__MICROGAME = "PEELING_MICROGAME";
    public const string SHOOT__DODGE = "SHOOT_DODGE";
    public const string SHOOTVIVAL__V2 = "SHOOTVIVAL_V2";
    public const string SKILL__DODGE = "SKILL_DODGE";
    public const string SKILLSHOOTER = "SKILLSHOOTER";
    public const string SMITE__MICROGAME = "SMITE_MICROGAME";
    public const string SMITE__MICROGAME__PRO = "SMITE_MICROGAME_PRO";
    public const string SMITE__WARMUP = "SMITE_WARMUP";
    public const string SPACING__AIM = "SPACING_AIM";
    public const string SPACING__MICROGAME = "SPACING_MICROGAME";
    public const string SPACING__TOP = "SPACING_TOP";
    public const string SPACING__WARMUP = "SPACING_WARMUP";
    public const string TEST__FOR__FIRESTORE__SAVING = "TEST_FOR_FIRESTORE_SAVING";
    public const string TH = "TH";
    public const string VISUAL__PRECISION = "VISUAL_PRECISION";
    public const string VISUAL__REACTION = "VISUAL_REACTION";
    public const string WU0 = "WU0";


    //Download Resources
    public const string TRAINING_DEFINITIONS = "TrainingDefinitions";
    /// <summary>
    /// Values listed under the download comment; the three routine structures differ only by their
    /// High, Low and Medium suffixes.
    /// </summary>
    public const string DISABLED_TRAININGS = "DisabledTrainings";
    public const string TRAINING_PROGRESSION_RANKS = "TrainingProgressionRanks";
    public const string COMMITMENT_TO_REINFORCEMENT_DAYS = "CommitmentToReinforcementDays";
    public const string RANK_TO_LEVEL_SO = "RankToLevelSO";
    public const string SKILLS_BY_ROLE = "SkillsByRole";
    public const string EVALUATION_STRUCTURE = "EvaluationStructure";
    public const string ROUTINE_STRUCTURE_HIGH = "RoutineStructureHigh";
    public const string ROUTINE_STRUCTURE_LOW = "RoutineStructureLow";
    public const string ROUTINE_STRUCTURE_MEDIUM = "RoutineStructureMedium";
    public const string TASKS_FOR_SKILL_EVALUATION = "TasksForSkillEvaluation";
    public const string COLOR_PALETTE = "ColorPalette";
    /// <summary>
    /// The value ends in the capitals URLs, not Urls.
    /// </summary>
    public const string SERVER_URLS = "ServerURLs";
}
