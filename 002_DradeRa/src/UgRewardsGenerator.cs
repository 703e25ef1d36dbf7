/*
 * Returns three reward challenges, each paired with a champion reward: finishing the tutorial, a
 * login streak with target 2, and a level challenge with target 20. Only the login streak gives a
 * selectable champion.
 */
using System.Collections.Generic;

public class UgRewardsGenerator {
	
	public List<ChallengeClass> GenerateChallenges() {
		return new List<ChallengeClass> {
			new UgReward(new ChallengeTutorial(), new object[0], new Reward(RewardType.Champion)),
			new UgReward(new ChallengeLoginConsecutive(), new object[1] { 2 }, new Reward(RewardType.Champion_Selectable)),
			new UgReward(new ChallengeUgLevel(), new object[1] { 20 }, new Reward(RewardType.Champion))
		};
	}
}
