/// <summary>What kind of slot this is in the level ladder.</summary>
public enum LevelSlotKind {
  /// <summary>Empty lane slot (alternate branch column).</summary>
  Empty,
  /// <summary>Pressable level square.</summary>
  Level,
  /// <summary>Next rank as a small badge (collapsed node that reaches the next rank).</summary>
  NextRankBadge
}
