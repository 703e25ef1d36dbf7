/// <summary>
/// How each regular drill's badge changes at its focus level: drills that
/// lead to "-" stay on the same rank, while drills that lead to a rank
/// badge climb to it. Dark-mirror ranks always climb; champ-name ranks
/// (e.g. "Shyvana") stay in place because they mean fluency with a
/// specific champion.
/// </summary>
public enum RankingClimbKind {
  /// <summary>
  /// None means the drill has no badge change.
  /// </summary>
  None,
  InPlace,
  Climb
}
