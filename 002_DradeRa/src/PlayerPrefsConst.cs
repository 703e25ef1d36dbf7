/*
 * Collects setting key names and default values: audio, resolution and window mode for game and
 * client, first-run choices, toggles, and numeric and boolean defaults. Every member is const, so
 * each value is copied into the code that uses it at compile time. Code in another assembly keeps
 * the old value until that assembly is rebuilt.
 */
using UnityEngine;

public static class PlayerPrefsConst
{
    /// <summary>
    /// The key texts are exact strings that mix casing styles, such as volumeMusic, ResolutionIndex
    /// and FTUE_Role. Refer to the constant instead of retyping the text.
    /// </summary>
    public const string VOLUME_MUSIC = "volumeMusic";
    public const string VOLUME_EFFECTS = "volumeEffects";
    public const string MUSIC_MUTED = "musicMuted";
    public const string EFFECTS_MUTED = "effectsMuted";

    /// <summary>
    /// The plain, _GAME and _CLIENT keys are different strings, so a value stored under one is not
    /// read back through another.
    /// </summary>
    public const string RESOLUTION = "ResolutionIndex";
    public const string RESOLUTION_GAME = "ResolutionIndexGame";
    public const string RESOLUTION_CLIENT = "ResolutionIndexClient";
    public const string REMEMBER = "remember";
    public const string WINDOW_MODE = "windowMode";
    public const string WINDOW_MODE_GAME = "windowModeGame";
    public const string WINDOW_MODE_CLIENT = "windowModeClient";

    public const string LANGUAGE_SUFIX = "languageSufix";

    public const string RESOLUTION_WIDTH_GAME = "ResolutionWidthGame";
    public const string RESOLUTION_HEIGHT_GAME = "ResolutionHeightGame";
    public const string RESOLUTION_WIDTH_CLIENT = "ResolutionWidthClient";
    public const string RESOLUTION_HEIGHT_CLIENT = "ResolutionHeightClient";

    public const string FTUE_ROLE = "FTUE_Role";
    public const string FTUE_RANK = "FTUE_Rank";
    public const string FIRST_TIME_USER_EXPERIENCE = "FirstTimeUserExperience";
    public const string SHOW_CHANGED_LEVEL_MESSAGE = "showChangedLevelMessage";
    public const string SHOW_FPS = "showFPS";
    // "Training Replay" toggle. Analytics-only: capture recordings during gameplay, nothing else.
    public const string RECORD = "record";
    /// <summary>
    /// The trailing underscore keeps text appended to it separate; appending "abc" gives
    /// "lastTaskMode_abc".
    /// </summary>
    public const string LAST_TASK_MODE_PREFIX = "lastTaskMode_";

    // Defaults
    public const int DEFAULT_MOUSE_SENSITIVITY = 10;
    public const int DEFAULT_CURSOR_SIZE = 50;
    public const int DEFAULT_HUD_SCALE = 50;
    public const int DEFAULT_CAMERA_SPEED = 50;
    public const int DEFAULT_FLASH_SLOT = 1;

    public const string DEFAULT_CURSOR_COLOR = "Black";
    public const bool DEFAULT_ATTACK_MOVE_ON_CURSOR = true;
    public const bool DEFAULT_ATTACK_MOVE_LEFT_CLICK = false;
    public const bool DEFAULT_AUTOMATIC_ATTACk = false;
    public const bool DEFAULT_IS_CAMERA_LOCKED = false;
    public const bool DEFAULT_IS_WASD_CAMERA_DYNAMIC = true;

    public const int RECOMMENDED_MOVEMENT_RESTRICTION_RANGE_IN_LOL_UNITS = 600;
    public const bool DEFAULT_IS_MOVEMENT_RESTRICTION_RANGE_RECOMMENDED = true;
    public const bool DEFAULT_IS_MOVEMENT_RESTRICTION_ENABLED = false;
    public const bool DEFAULT_MOUSE_BUTTON_DRAG_SCROLL = false;
    public const bool DEFAULT_SHOW_FPS_VALUE = false;
    public const bool DEFAULT_RECORD_VALUE = false;

    public const bool DEFAULT_USE_ROTATED_WASD = false;
    public const bool DEFAULT_SHOW_ATTACK_STATISTICS = true;

    public const string TRAINING_COLLECTION_VERSION = "TrainingDesignerConsole_VersionTag";

    public const string PLAYER_EXE_PATH_FOR_COMPANION = "companionAppExePath";
    public const string CACHED_PLAYER_KEY_FOR_COMPANION = "companionCachedPlayerKey";

}
