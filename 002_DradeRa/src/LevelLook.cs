/// <summary>
/// Visual state of one level square in the ladder.
/// The engine decides which state applies (ladder rules); the slot only renders it.
/// </summary>
public enum LevelLook {
  /// <summary>
  /// One state per level square, chosen by the engine.
  /// </summary>
  Locked,
  Unlocked,
  Selected,
  /// <summary>
  /// SelectedHighest is the case where both Selected and Highest apply.
  /// </summary>
  Highest,
  SelectedHighest
}
