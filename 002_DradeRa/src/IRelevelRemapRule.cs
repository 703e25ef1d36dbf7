using System.Collections.Generic;

// A rule that decides, for a given training, which level the user is "restored" to
// after a level-data redeploy.
//
// Rules are checked BEFORE the default drift collapse so ordinary training stays working
// by itself. Examples: repeated-failure distrust, focused integrity defaulting to the
// lowest level, or a new tutorial slotting at its prerequisite level. Add rules to
// Config/RelevelRules/ via a CreateAssetMenu data asset; no rule library is centralized,
// and the engine applies every assigned asset in the deploy's ordered Training Rules list.
public interface IRelevelRemapRule {
  /// <summary>
  /// Display name of the rule.
  /// </summary>
  string Name { get; }

  // Returns the new level to restore, or a negative value to use the default drift mapping.
  int Remap(
    RelevelDeployContext context,
    RelevelTraining training,
    RelevelTrainingConfig oldConfig,
    RelevelTrainingConfig newConfig,
    int oldHighest,
    List<RelevelNote> explanation
  );
}
