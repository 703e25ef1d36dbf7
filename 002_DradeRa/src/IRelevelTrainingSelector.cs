using System.Collections.Generic;
using System.Threading.Tasks;

// Picks which canon gameplay trainings a deploy should re-sync.
//
// A deploy can be entirely level-data only, so a selector opts itself out when the context
// carries no relevant change. Examples: a single-training selector handles a one-training
// level hotfix, a batch selector re-syncs every changed training, and a dependency selector
// refreshes every training that depends on a changed one. Add selectors to
// Config/RelevelSelectors/ via a CreateAssetMenu data asset; no selector library is
// centralized, and the engine applies every assigned asset in the deploy's ordered list.
public interface IRelevelTrainingSelector {
  /// <summary>
  /// Display name of the selector.
  /// </summary>
  string Name { get; }
  /// <summary>
  /// A selector with nothing to re-sync returns an empty list.
  /// </summary>
  Task<List<RelevelTraining>> Select(RelevelDeployContext context);
}
