/// <summary>
/// Whether/how a rail segment draws. Built Rank rails are Solid; the band between the
/// last built and the next preview rank is Dotted (the tail gap rule); the unconnected
/// preview segment hides entirely (Level&gt;max lanes).
/// </summary>
public enum RailLook {
  /// <summary>
  /// None hides the segment entirely.
  /// </summary>
  None,
  Solid,
  Dotted
}
