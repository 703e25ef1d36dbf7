// What kind of change a TrainingDiff describes.
//
// Changed: the training exists in both snapshots and its task definition differs.
// Added: the training exists in new only, meaning it did not exist in the running build.
// Removed: the training exists in old only. Brief rarely deletes a gameplay training,
//          so this only appears on intentional removals.
public enum RelevelDiffKind {
  /// <summary>
  /// A training missing from both snapshots has no kind.
  /// </summary>
  Changed,
  Added,
  Removed
}
