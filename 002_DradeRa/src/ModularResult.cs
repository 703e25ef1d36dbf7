/*
 * Holds a training result as a list of pluggable result components plus a score strategy.
 * Initialize sets both. Serialization fans out to every component over one shared dictionary.
 * Scoring hands the whole result to the strategy, which looks components up by type. Statistics
 * are collected by calling each component's two-list ToStatistics method through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using DradeRa;
using UnityEngine;

public class ModularResult : ResultMobaData
{
	public List<ResultsBase> components = new List<ResultsBase>();

	private ScoreStrategySO _scoreStrategy;

	public void Initialize(List<ResultsBase> configComponents, ScoreStrategySO strategy)
	{
		// A null list becomes empty, so the loops below never see a null list.
		components = configComponents ?? new List<ResultsBase>();
		_scoreStrategy = strategy;
		InitializeValues();
	}

	public override void InitializeValues()
	{
		isMelee = false;
		health = 0;
		attackDamage = 0;
		attackRange = 0f;
		projectileSpeed = 0f;
		attackSpeed = 0f;
		championKey = "";
	}

	public override void Serialize(Dictionary<string, object> fs)
	{
		base.Serialize(fs);
		foreach (ResultsBase component in components)
		{
			component?.Serialize(fs);
		}
	}

	public override void Deserialize(Dictionary<string, object> fs)
	{
		base.Deserialize(fs);
		// Only components already in the list are filled, so Initialize must run before
		// Deserialize for component values to load.
		foreach (ResultsBase component in components)
		{
			component?.Deserialize(fs);
		}
	}

	public override void CalculateScore()
	{
		// Without a strategy the score is 0.
		if (_scoreStrategy != null)
		{
			score = _scoreStrategy.CalculateScore(this);
		}
		else
		{
			score = 0;
		}
	}

	public override StatisticsLists GetStatisticsList()
	{
		List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> list = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
		List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> list2 = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
		foreach (ResultsBase component in components)
		{
			if (component == null)
			{
				continue;
			}
			MethodInfo[] methods = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public);
			foreach (MethodInfo methodInfo in methods)
			{
				// Every public instance method named ToStatistics with exactly two parameters is
				// invoked, overloads included, each appending to the same two lists.
				if (methodInfo.Name == "ToStatistics" && methodInfo.GetParameters().Length == 2)
				{
					object[] parameters = new object[2] { list, list2 };
					methodInfo.Invoke(component, parameters);
				}
			}
		}
		return new StatisticsLists(list, list2);
	}

	public T GetComponent<T>() where T : ResultsBase
	{
		foreach (ResultsBase component in components)
		{
			// Returns the first component in list order that is T or derives from it, or null when
			// none matches.
			if (component is T result)
			{
				return result;
			}
		}
		return null;
	}
}
