using System;
using System.Collections.Generic;

/// <summary>
/// A dropdown that allows the user to filter trainings by a given amount of skils.
/// </summary>
public class SkillFilterDropdown : ButtonDropdown<TrainingSkillFlags>
{
    /// <summary>
    /// skills that will NOT be displayed in the dropdown
    /// </summary>
	[UnityEngine.SerializeField] private List<TrainingSkillFlags> excludedSkills = new List<TrainingSkillFlags> { TrainingSkillFlags.Peeling };

	protected override void Awake()
	{
        base.Awake();

		// "All" always comes first, ahead of the individual skills.
		List<(TrainingSkillFlags, string)> options = new List<(TrainingSkillFlags, string)>()
		{
			(TrainingSkillFlags.All, "COMMON.ALL"),
		};

		foreach (TrainingSkillFlags skill in Enum.GetValues(typeof(TrainingSkillFlags)))
		{
			switch (skill)
			{
				// None and All are combined values, not single skills, so they are skipped here;
				// All was already added above.
				case TrainingSkillFlags.None: break;
				case TrainingSkillFlags.All: break;
				default:
					if (!excludedSkills.Contains(skill))
					{
						options.Add(new (skill, skill.ToLocalizationKey("COMMON.SKILL_")));
					}
					break;
			}
		}

		SetOptions(options);
	}
}
