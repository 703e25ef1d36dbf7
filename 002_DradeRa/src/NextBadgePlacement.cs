/// <summary>
/// Where the next rank badge is placed in the level ladder.
/// Non-consumer drills pin it to the right edge of the trail (a rank cap);
/// recommended-band "future" trainings insert it as an ordinary square so they show where they go.
/// </summary>
public enum NextBadgePlacement {
  /// <summary>
  /// Hidden shows no next rank badge.
  /// </summary>
  Hidden,
  Pinned,
  InTrack
}
