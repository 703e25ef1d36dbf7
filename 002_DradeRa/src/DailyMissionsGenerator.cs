/*
 * Rebuilds the player's daily missions from stored documents and adds any that are missing.
 * GenerateNewChallenges sets DailyMission.currentDays first, then restores each stored document
 * onto a newly built mission with the same key. CreateNewMissions then appends catalogue missions
 * whose key is not yet present. The combined list goes to PlayerDB.dailyMissions, while only the
 * newly added missions are returned.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using UnityEngine;

public class DailyMissionsGenerator {
	
	private List<ChallengeClass> _missions;

	public List<ChallengeClass> GenerateNewChallenges(int days, List<DocumentSnapshot> documentList) {
		int count = documentList.Count;
		// Must come first, because each DailyMission constructor records currentDays as its
		// creation day.
		DailyMission.currentDays = days;
		_missions = new List<ChallengeClass>();
		if (count > 0) {
			// Stored documents are matched against the full catalogue, conditional entries
			// included, so previously saved conditional missions can still be restored.
			List<ChallengeClass> challenges = MissionsList(oldMissions: true);
			for (int i = 0; i < count; i++) {
				ChallengeClass challengeClass = challenges.Find((ChallengeClass x) => x.Challenge.key == documentList[i].Id);
				// A document whose Id matches no catalogue key is logged and skipped.
				if (challengeClass == null) {
					Debug.LogWarning(">>> Generate new daily missions: " + documentList[i].Id + " not found");
					continue;
				}
				challengeClass.SetProgressData(documentList[i].ToDictionary());
				_missions.Add(challengeClass);
			}
		}
		List<ChallengeClass> result = CreateNewMissions();
		PlayerDB.dailyMissions = _missions;
		return result;
	}

	private List<ChallengeClass> CreateNewMissions() {
		ChallengeClass mission = null;
		List<ChallengeClass> list = new List<ChallengeClass>();
		List<ChallengeClass> source = MissionsList(oldMissions: false);
		int count = source.Count;
		for (int i = 0; i < count; i++) {
			mission = source[i];
			// Skips keys that were already restored, so each key appears once in the final list.
			if (_missions.Find((ChallengeClass x) => x.Challenge.key == mission.Challenge.key) == null) {
				_missions.Add(mission);
				list.Add(mission);
			}
		}
		return list;
	}

	private List<ChallengeClass> MissionsList(bool oldMissions) {
		List<ChallengeClass> list = new List<ChallengeClass>();
		list.Add(new DailyMission(new ChallengeAction(ChallengeType.Training, ChallengeActivator.TrainingCompleted), new object[1] { 5 }));
		list.Add(new DailyMission(new ChallengeTrainingFilter(TrainingFilter.TEST), new object[1] { 1 }));
		list.Add(new DailyMission(new ChallengeTrainingFilter(TrainingFilter.WARMUP), new object[1] { 1 }));
		list.Add(new DailyMission(new ChallengeTrainingFilter(TrainingFilter.MECHANIC), new object[1] { 1 }));
		list.Add(new DailyMission(new ChallengeUgLevelUp(), new object[0]));
		// For new missions, the achievements-claim mission is offered only while some achievement
		// level is unclaimed. The rewards-claim mission is offered only while ChampionManager
		// reports locked champions.
		if (oldMissions || !ClaimedAllAchievements()) {
			list.Add(new DailyMission(new ChallengeAchievementsClaim(), new object[1] { 1 }));
		}
		if (oldMissions || ChampionManager.GetLockedChampionList().Count > 0) {
			list.Add(new DailyMission(new ChallengeUgRewardsClaim(), new object[1] { 1 }));
		}
		return list;
	}

	/// <summary>
	/// Compares the sum of every achievement's levelId with the sum of their level counts. Levels 2
	/// and 5 out of 5 and 5 give 7 &lt; 10, so the result is false. An empty list gives 0 &gt;= 0,
	/// which is true. Each entry is cast to Achievement.
	/// </summary>
	private bool ClaimedAllAchievements() {
		List<ChallengeClass> achievements = PlayerDB.achievements;
		int count = achievements.Count;
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < count; i++) {
			Achievement achievement = (Achievement)achievements[i];
			num += achievement.levelId;
			num2 += achievement.LevelsCount();
		}
		return num >= num2;
	}
}
