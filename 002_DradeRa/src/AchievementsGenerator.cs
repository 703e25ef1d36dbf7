/*
 * Builds the fixed list of achievement challenges. GenerateChallenges resets the _achievements
 * list, then calls private helpers that each append Achievement entries for one training. It
 * finishes with the login-streak, feedback and achievements-count entries. The helpers share state
 * only through _achievements and _levels, so each Achievement takes the _levels array assigned
 * just before it is added. Calling GenerateChallenges again starts a new list.
 */
using System;
using System.Collections.Generic;

[Obsolete("Unreachable: only used by PlayerDB.LoadChallenges, which nothing calls. PlayerDB.achievements is never populated.")]
public class AchievementsGenerator {
	
	/// <summary>
	/// Accumulator that the helpers append to; GenerateChallenges recreates it first, so the
	/// helpers rely on being called after that reset.
	/// </summary>
	private List<ChallengeClass> _achievements;
	
	/// <summary>
	/// Holds the level array for the next Achievement. A new array is assigned before every Add
	/// instead of refilling one, so arrays already handed to earlier achievements are not
	/// overwritten.
	/// </summary>
	private AchievementLevel[] _levels;

	public List<ChallengeClass> GenerateChallenges() {
		_achievements = new List<ChallengeClass>();
		// Each row gives the achievement level for training levels 1 to 10 in one tier. Row j
		// pairs with scores[j], so tier 0 needs a score of 70 and tier 1 needs 100.
		List<int[]> difficulties = new List<int[]> {
			new int[10] { 0, 0, 0, 0, 1, 1, 1, 2, 2, 2 },
			new int[10] { 0, 0, 1, 1, 1, 2, 2, 2, 2, 2 }
		};
		int[] scores = new int[2] { 70, 100 };
		GenerateScoreAchievements(TrainingKey.WU0, difficulties, scores);
		GenerateScoreAchievements(TrainingKey.LH, difficulties, scores);
		GenerateScoreAchievements(TrainingKey.TH, difficulties, scores);
		// A single-row table, so these trainings get only the 70-score tier.
		difficulties = new List<int[]> {
			new int[10] { 0, 0, 0, 0, 1, 1, 1, 2, 2, 2 }
		};
		scores = new int[1] { 70 };
		GenerateScoreAchievements(TrainingKey.SKILLSHOOTER, difficulties, scores);
		GenerateScoreAchievements(TrainingKey.COMPLEX_REACTION, difficulties, scores);
		difficulties = new List<int[]> {
			new int[10] { 0, 0, 0, 1, 1, 1, 1, 2, 2, 2 }
		};
		scores = new int[1] { 70 };
		GenerateScoreAchievements(TrainingKey.VISUAL_PRECISION, difficulties, scores);
		GenerateComboAchievements(TrainingKey.WU0);
		GeneratePrecisionAchievements(TrainingKey.WU0);
		GenerateHitsAchievements(TrainingKey.AIM_BOOSTER);
		GenerateDeadMinionsAchievements(TrainingKey.LH);
		GenerateDeadMinionsAchievements(TrainingKey.TH);
		GenerateAllDeadMinionsAchievements(TrainingKey.SKILLSHOOTER);
		// Five tiers given as (level, target) pairs, with targets rising from 3 to 30.
		_levels = new AchievementLevel[5] {
			new AchievementLevel(0, 3),
			new AchievementLevel(1, 7),
			new AchievementLevel(1, 14),
			new AchievementLevel(2, 21),
			new AchievementLevel(2, 30)
		};
		_achievements.Add(new Achievement(new ChallengeLoginConsecutive(), _levels));
		_levels = new AchievementLevel[1] {
			new AchievementLevel(0)
		};
		_achievements.Add(new Achievement(new ChallengeFeedBack(), _levels));
		// The last tier's target is int.MaxValue.
		_levels = new AchievementLevel[4] {
			new AchievementLevel(0, 20),
			new AchievementLevel(1, 40),
			new AchievementLevel(2, 80),
			new AchievementLevel(3, int.MaxValue)
		};
		_achievements.Add(new Achievement(new ChallengeAchievements(), _levels));
		return _achievements;
	}

	/// <summary>
	/// Creates ten achievements, one for each training level 1 to 10. Each gets one
	/// AchievementLevel per difficulties row, pairing row j's entry for that level with scores[j].
	/// With the two-row table, training level 5 (i = 4) yields (1, 70) and (1, 100). scores must be
	/// at least as long as difficulties and every row needs ten entries, or indexing throws.
	/// </summary>
	private void GenerateScoreAchievements(TrainingKey trainingKey, List<int[]> difficulties, int[] scores) {
		int count = difficulties.Count;
		for (int i = 0; i < 10; i++) {
			_levels = new AchievementLevel[count];
			for (int j = 0; j < difficulties.Count; j++) {
				_levels[j] = new AchievementLevel(difficulties[j][i], scores[j]);
			}
			_achievements.Add(new Achievement(new ChallengeTrainingScore(trainingKey, i + 1), _levels));
		}
	}

	/// <summary>
	/// Ten single-tier achievements for training levels 1 to 10, each with target 30. The switch
	/// changes level only at 4 and 8 and the value carries over, so levels 1–3 get 0, 4–7 get 1 and
	/// 8–10 get 2.
	/// </summary>
	private void GenerateComboAchievements(TrainingKey trainingKey) {
		int level = 0;
		for (int i = 1; i < 11; i++) {
			switch (i) {
				case 4:
					level = 1;
					break;
				case 8:
					level = 2;
					break;
			}
			_levels = new AchievementLevel[1] {
				new AchievementLevel(level, 30)
			};
			_achievements.Add(new Achievement(new ChallengeCombo(trainingKey, i), _levels));
		}
	}

	/// <summary>
	/// Adds one achievement with twelve tiers, targets 10 to 120 in steps of 10, at levels 0, 1 and
	/// 2 in groups of four. ChallengeHits is built without a level, so it matches results of any
	/// level.
	/// </summary>
	private void GenerateHitsAchievements(TrainingKey trainingKey) {
		// Only single-level trainings are accepted; any other leveling throws before anything is
		// added.
		if (new TrainingTitle(trainingKey).Leveling != LevelingType.SingleLevel) {
			throw new Exception("GenerateHitsAchievements not implemented to trainings with levels.");
		}
		for (int i = 1; i < 13; i++) {
			_levels = new AchievementLevel[12] {
				new AchievementLevel(0, 10),
				new AchievementLevel(0, 20),
				new AchievementLevel(0, 30),
				new AchievementLevel(0, 40),
				new AchievementLevel(1, 50),
				new AchievementLevel(1, 60),
				new AchievementLevel(1, 70),
				new AchievementLevel(1, 80),
				new AchievementLevel(2, 90),
				new AchievementLevel(2, 100),
				new AchievementLevel(2, 110),
				new AchievementLevel(2, 120)
			};
		}
		_achievements.Add(new Achievement(new ChallengeHits(trainingKey), _levels));
	}

	/// <summary>
	/// Uses the same 0/1/2 level banding as the combo helper, but each of the ten achievements
	/// targets 70.
	/// </summary>
	private void GeneratePrecisionAchievements(TrainingKey trainingKey) {
		int level = 0;
		for (int i = 1; i < 11; i++) {
			switch (i) {
				case 4:
					level = 1;
					break;
				case 8:
					level = 2;
					break;
			}
			_levels = new AchievementLevel[1] {
				new AchievementLevel(level, 70)
			};
			_achievements.Add(new Achievement(new ChallengePrecision(trainingKey, i), _levels));
		}
	}

	/// <summary>
	/// Thirty achievements: for each training level 1 to 10, one per minion key in array, each
	/// targeting 100, with the same 0/1/2 banding.
	/// </summary>
	private void GenerateDeadMinionsAchievements(TrainingKey trainingKey) {
		int level = 0;
		string[] array = new string[3] { "MINION.MELEE", "MINION.MAGE", "MINION.SIEGE" };
		for (int i = 1; i < 11; i++) {
			switch (i) {
				case 4:
					level = 1;
					break;
				case 8:
					level = 2;
					break;
			}
			for (int j = 0; j < 3; j++) {
				_levels = new AchievementLevel[1] {
					new AchievementLevel(level, 100)
				};
				_achievements.Add(new Achievement(new ChallengeDeadActors(trainingKey, i, array[j]), _levels));
			}
		}
	}

	/// <summary>
	/// Ten achievements, one per training level, each targeting 100 with the same banding.
	/// </summary>
	private void GenerateAllDeadMinionsAchievements(TrainingKey trainingKey) {
		int level = 0;
		for (int i = 1; i < 11; i++) {
			switch (i) {
				case 4:
					level = 1;
					break;
				case 8:
					level = 2;
					break;
			}
			_levels = new AchievementLevel[1] {
				new AchievementLevel(level, 100)
			};
			_achievements.Add(new Achievement(new ChallengeAllDeadActors(trainingKey, i), _levels));
		}
	}
}
