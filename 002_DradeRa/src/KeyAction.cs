/// <summary>
/// Lists the input actions that key handling can refer to. No member sets a value explicitly, so
/// each takes the next int in declaration order, starting at none = 0. Inserting, removing or
/// moving a member therefore renumbers every member after it, while adding new ones after the last
/// member keeps all existing numbers.
/// </summary>
public enum KeyAction
{
    /// <summary>
    /// Must stay first so that it keeps the value 0: default(KeyAction), an unset KeyAction field,
    /// and the default argument of IClickableTarget.OnClick all equal none.
    /// </summary>
    none,

    ///////////////////////////////
    //   PRIMARY CLIENT EVENTS   //
    ///////////////////////////////

    // Select (Hover/Click)
    evtPlayerSelectClick,

    // Champion spells
    evtCastSpell4,
    evtCastSpell3,
    evtCastSpell2,
    /// <summary>
    /// Spell groups count down from 4, so slot 1 comes last. Counting from none = 0 and
    /// evtPlayerSelectClick = 1, evtCastSpell4 is 2 and this member is 5.
    /// </summary>
    evtCastSpell1,

    // Champion avatar spells
    evtCastAvatarSpell2,
    evtCastAvatarSpell1,

    // Use item commands
    evtUseItem7, // = evtNextWasdCameraMode
    /// <summary>
    /// Counting on from evtCastAvatarSpell2 = 6 and evtCastAvatarSpell1 = 7, evtUseItem7 is 8, this
    /// member is 9 and evtUseItem1 is 14.
    /// </summary>
    evtUseItem6,
    evtUseItem5,
    evtUseItem4,
    evtUseItem3,
    evtUseItem2,
    evtUseItem1, // = evtFreeTfCamera

    // Use Vision item command
    evtUseVisionItem,

    evtCameraSnap,
    evtSysMenu,
    evtCameraLockToggle,
    evtShowCharacterMenu,

    // Select client commands
    evtSelectSelf,
    evtSelectAlly4,
    evtSelectAlly3,
    evtSelectAlly2,
    evtSelectAlly1,

    // Player movement
    evtPlayerMoveClick,
    evtPlayerStopPosition,
    evtPlayerHoldPosition,
    evtPlayerAttackOnlyClick,
    evtPlayerAttackMoveClick,
    evtPlayerAttackMove,
    evtPetMoveClick,

    // normal "Spell Cast" commands
    evtNormalCastSpell4,
    evtNormalCastSpell3,
    evtNormalCastSpell2,
    evtNormalCastSpell1,
    /// <summary>
    /// The item cast groups begin at Item6; only the evtUseItem run above has a seventh slot.
    /// </summary>
    evtNormalCastItem6,
    evtNormalCastItem5,
    evtNormalCastItem4,
    evtNormalCastItem3,
    evtNormalCastItem2,
    evtNormalCastItem1,
    evtNormalCastAvatarSpell2,
    evtNormalCastAvatarSpell1,
    /// <summary>
    /// evtSmartCastVisionItem sits at the end of the normal-cast run, while evtNormalCastVisionItem
    /// is declared much further down. The vision entries therefore do not follow their groups'
    /// layout.
    /// </summary>
    evtSmartCastVisionItem,

    // 'smartcast' spell cast or indicator command
    evtSmartCastSpell4,
    evtSmartCastSpell3,
    evtSmartCastSpell2,
    evtSmartCastSpell1,
    evtSmartCastItem6,
    evtSmartCastItem5,
    evtSmartCastItem4,
    evtSmartCastItem3,
    evtSmartCastItem2,
    evtSmartCastItem1,
    evtSmartCastAvatarSpell2,
    evtSmartCastAvatarSpell1,

    // Open shop window
    evtOpenShop,

    // camera pan
    evtScrollUp, // = evtWasdUp
    evtScrollRight, // = evtWasdRight
    evtScrollLeft, // = evtWasdLeft
    evtScrollDown, // = evtWasdDown

    // Ping
    evntPlayerPingDanger,
    /// <summary>
    /// These ping members use the prefix evnt rather than evt, so anything that matches on the evt
    /// prefix misses them.
    /// </summary>
    evntPlayerPingCursorDanger,
    evntPlayerPingCursor,
    evntPlayerPing,

    evtReciprocityMyBadTrigger,
    evtTFTCycleCombatRecapMode,
    evtReciprocityTrigger,
    /// <summary>
    /// The radial emote slots are split: 8 down to 5 sit here and 4 down to 0 sit further down, so
    /// their values are not contiguous.
    /// </summary>
    evtRadialEmotePlaySlot8,

    evtRadialEmotePlaySlot7,
    evtRadialEmotePlaySlot6,
    evtRadialEmotePlaySlot5,
    evtPlayerPingVisionNeeded,
    evtPlayerPingVisionCleared,
    evtPlayerPingPush,
    evtPlayerPingHold,
    evtPlayerPingBait,
    evtPlayerPingAllIn,
    evtPlayerCursorPingAreaIsWarded,

    evtToggleScoreboardGoldDisplay,
    evtShowHideTeamfightUI,

    evtTFTToggleCombatRecapOpponent,

    evtToggleMinionHealthBars,

    ////All SmartPlus
    evtSmartPlusSelfCastWithIndicatorVisionItem,
    /// <summary>
    /// This group and the next two, which end at evtSmartCastWithIndicatorAvatarSpell1, are
    /// adjacent 13-member blocks in the same order: vision item, spells 4 to 1, items 6 to 1,
    /// avatar spells 2 to 1. Matching members in these blocks therefore differ by exactly 13.
    /// </summary>
    evtSmartPlusSelfCastWithIndicatorSpell4,
    evtSmartPlusSelfCastWithIndicatorSpell3,
    evtSmartPlusSelfCastWithIndicatorSpell2,
    evtSmartPlusSelfCastWithIndicatorSpell1,
    evtSmartPlusSelfCastWithIndicatorItem6,
    evtSmartPlusSelfCastWithIndicatorItem5,
    evtSmartPlusSelfCastWithIndicatorItem4,
    evtSmartPlusSelfCastWithIndicatorItem3,
    evtSmartPlusSelfCastWithIndicatorItem2,
    evtSmartPlusSelfCastWithIndicatorItem1,
    evtSmartPlusSelfCastWithIndicatorAvatarSpell2,
    evtSmartPlusSelfCastWithIndicatorAvatarSpell1,

    evtSmartPlusSelfCastVisionItem,
    evtSmartPlusSelfCastSpell4,
    evtSmartPlusSelfCastSpell3,
    evtSmartPlusSelfCastSpell2,
    evtSmartPlusSelfCastSpell1,
    evtSmartPlusSelfCastItem6,
    evtSmartPlusSelfCastItem5,
    evtSmartPlusSelfCastItem4,
    evtSmartPlusSelfCastItem3,
    evtSmartPlusSelfCastItem2,
    evtSmartPlusSelfCastItem1,
    evtSmartPlusSelfCastAvatarSpell2,
    evtSmartPlusSelfCastAvatarSpell1,

    evtSmartCastWithIndicatorVisionItem,
    evtSmartCastWithIndicatorSpell4,
    evtSmartCastWithIndicatorSpell3,
    evtSmartCastWithIndicatorSpell2,
    evtSmartCastWithIndicatorSpell1,
    evtSmartCastWithIndicatorItem6,
    evtSmartCastWithIndicatorItem5,
    evtSmartCastWithIndicatorItem4,
    evtSmartCastWithIndicatorItem3,
    evtSmartCastWithIndicatorItem2,
    evtSmartCastWithIndicatorItem1,
    evtSmartCastWithIndicatorAvatarSpell2,
    evtSmartCastWithIndicatorAvatarSpell1,

    // Client emote commands
    evtShowVoicePanel,
    evtShowSummonerNames,
    evtShowScoreBoard,

    evtShowHealthBars,

    ////All selfCast
    //Normal selfCast
    evtSelfCastVisionItem,
    /// <summary>
    /// The self-cast group uses the same 13-member layout, but other members sit between it and the
    /// blocks above, so its offset to them is not 13.
    /// </summary>
    evtSelfCastSpell4,
    evtSelfCastSpell3,
    evtSelfCastSpell2,
    evtSelfCastSpell1,
    evtSelfCastItem6,
    evtSelfCastItem5,
    evtSelfCastItem4,
    evtSelfCastItem3,
    evtSelfCastItem2,
    evtSelfCastItem1,
    evtSelfCastAvatarSpell2,
    evtSelfCastAvatarSpell1,

    /// <summary>
    /// This run continues the radial emote slots, from 4 down to 0.
    /// </summary>
    evtRadialEmotePlaySlot4,
    evtRadialEmotePlaySlot3,
    evtRadialEmotePlaySlot2,
    evtRadialEmotePlaySlot1,
    evtRadialEmotePlaySlot0,
    evtRadialEmoteOpen,
    evtRadialEmoteInstantOpen,
    evtPushToTalk,
    evtPlayerPingRadialDanger,
    evtPlayerPingOMW,
    evtPlayerPingMIA,

    evtPlayerPingComeHere,
    evtPlayerPingAreaIsWarded,

    evtOnUIMouse4Pan,
    evtNormalCastVisionItem,
    evtLevelSpell4, // = evtLevelSpell(ForActive):
    evtLevelSpell3, // = evtLevelSpell(ForActive):
    evtLevelSpell2, // = evtLevelSpell(ForActive):
    evtLevelSpell1, // = evtLevelSpell(ForActive):

    evtEmoteToggle,
    evtEmoteTaunt,
    evtEmoteLaugh,
    evtEmoteJoke,
    evtEmoteDance,

    evtDrawHud, // Hides the Hud, so you can see just the playe

    evtDragScrollLock,

    evtChatHistory,
    evtChampionOnly,
    evtChampMasteryDisplay,

    evtTogglePlayerStats,
    evtToggleMouseClip,

    evtToggleFPSAndLatency,
    evtToggleDeathRecapShowcase,
    evtHoldShowScoreBoard,

    /// <summary>
    /// The smart-suffixed use and cast members are values distinct from the evtSmartCast groups
    /// above, and they also stop at Item6.
    /// </summary>
    evtUseVisionItemsmart,
    evtUseItem6smart,
    evtUseItem5smart,
    evtUseItem4smart,
    evtUseItem3smart,
    evtUseItem2smart,
    evtUseItem1smart,

    evtCastSpell4smart,
    evtCastSpell3smart,
    evtCastSpell2smart,
    evtCastSpell1smart,
    evtCastAvatarSpell2smart,
    evtCastAvatarSpell1smart,

    evtShopSwitchTabs,
    evtShopFocusSearch,

    evtMoveForward,
    evtMoveLeft,
    evtMoveBackward,
    evtMoveRight,

    // Own actions of the game's default key map
    evtEnterChatOptions,
    evtCameraZoomIn,
    evtCameraZoomOut,
    evtCameraPanRightKeyHold,
    evtCameraPanLeftKeyHold,
    evtCameraPanUpKeyHold,
    evtCameraPanDownKeyHold,
    /// <summary>
    /// Zoom has separate members for key input and mouse-scroll input, and panning has separate
    /// key-hold members.
    /// </summary>
    evtCameraZoomInMouseScroll,
    evtCameraZoomOutMouseScroll,
    evtCameraCycleAllies,
    evtCameraCycleEnemies,
    evtCameraSkillshotToggle,
    evtPushAttackKey,
    evtPushAttackKeyHold,
    evtTakeScreenshot,
    /// <summary>
    /// This is the last member. Appending after it leaves every existing value unchanged.
    /// </summary>
    evtSwitch360MoveClick,
}
