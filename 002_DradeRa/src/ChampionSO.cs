/*
 * Extends the actor stat record with champion type, lane, availability flags and release stage,
 * adding them after the base keys and reading them back after the base fields. Type and lane are
 * stored as integers, while release stage is stored by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChampionSO : ActorSO
{
	public ChampionType championType = ChampionType.Marksman;
	public Role championLane;
	public bool isEnabled;
	public bool isPlayable;
	public bool isAiUsable;
	public bool isFree;
	public ReleaseStage releaseStage;
	/// <summary>
	/// Vision range converted once per instance; Deserialize overwrites whatever visionRange was
	/// loaded with this value.
	/// </summary>
	public float DEFAULT_VISION_RANGE = EasingUtil.EspaceLolToUni(1400f);

	public ChampionSO() { }

	public ChampionSO(ActorSO actor): base(actor) { }

	/// <summary>
	/// Copies the base stats through the copy constructor, then the champion fields;
	/// DEFAULT_VISION_RANGE is recomputed by its initializer rather than copied.
	/// </summary>
	public ChampionSO Clone() {
		return new ChampionSO(this) {
			championLane = championLane,
			championType = championType,
			isEnabled = isEnabled,
			isPlayable = isPlayable,
			isAiUsable = isAiUsable,
			isFree = isFree,
			releaseStage = releaseStage,
		};
	}

	public override void Serialize(Dictionary<string, object> fs)
	{
		base.Serialize(fs);

		fs.Add("championType", (int)championType);
		fs.Add("championLane", (int)championLane);
		fs.Add("isEnabled", isEnabled);
		fs.Add("isPlayable", isPlayable);
		fs.Add("isAiUsable", isAiUsable);
		fs.Add("isFree", isFree);
		fs.Add("releaseStage", releaseStage.ToString());
	}

	public override void Deserialize(Dictionary<string, object> fs)
	{
		base.Deserialize(fs);

		// Must run after base.Deserialize, which has just set visionRange from the dictionary;
		// this discards that stored value.
		visionRange = DEFAULT_VISION_RANGE;

		championType = (ChampionType)FSConverter.ToInt("championType", fs, 0, true);
		championLane = (Role)FSConverter.ToInt("championLane", fs, 0, true);
		isEnabled = FSConverter.ToBool("isEnabled", fs, false, true);
		isFree = FSConverter.ToBool("isFree", fs, false, false);
		isPlayable = FSConverter.ToBool("isPlayable", fs, false, true);
		// A missing isAiUsable key falls back to isEnabled, so this line has to stay after
		// isEnabled is read.
		isAiUsable = FSConverter.ToBool("isAiUsable", fs, isEnabled, false);
		releaseStage = FSConverter.ToEnum<ReleaseStage>("releaseStage", fs, ReleaseStage.Dev, false);
	}

	/// <summary>
	/// _MAX is declared last, so its integer value is 3, the count of members before it.
	/// </summary>
	public enum ChampionType
	{
		Fighter,
		Marksman,
		Assassin,
		_MAX,
	}
}

[System.Serializable]
public class SharedChampionSOSerialized {
	public ChampionSO normal;
	public ChampionSO selected;
}
