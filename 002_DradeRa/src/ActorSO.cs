/*
 * Serializable record of an actor's combat and economy stats that can be copied field by field and
 * written to or read from a string-keyed dictionary. Serialize adds one entry per field under the
 * field's own name, and Deserialize reads the same keys back through FSConverter with zero, empty
 * or false defaults. Both are virtual, so a derived type can call the base version and then handle
 * its own keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActorSO : IFSSerializable
{
	public string keyName;
	public int health;
	public float visionRange;
	public int speed;
	public int armor;
	public int magicResistance;
	public int attackDamage;
	public float attackRange;
	public float projectileSpeed;
	public float attackSpeed;
	public float windUpPercentage;
	public bool isMelee;
	public int abilityPower;
	public int abilityHaste;
	public int gold;
	
	public ActorSO() { }

	/// <summary>
	/// Copies every stat field one by one, so a new field has to be added here as well as in
	/// Serialize and Deserialize to survive copying.
	/// </summary>
	public ActorSO(ActorSO actor) {
		keyName = actor.keyName;
		health = actor.health;
		visionRange = actor.visionRange;
		speed = actor.speed;
		armor = actor.armor;
		magicResistance = actor.magicResistance;
		attackDamage = actor.attackDamage;
		attackRange = actor.attackRange;
		projectileSpeed = actor.projectileSpeed;
		attackSpeed = actor.attackSpeed;
		windUpPercentage = actor.windUpPercentage;
		isMelee = actor.isMelee;
		abilityPower = actor.abilityPower;
		abilityHaste = actor.abilityHaste;
		gold = actor.gold;
	}

	/// <summary>
	/// Seconds per attack, the reciprocal of attacks per second: attackSpeed 0.625 gives 1.6
	/// seconds, and attackSpeed 0 gives positive infinity under float division.
	/// </summary>
	public float AttackDuration => 1f / attackSpeed;

	/// <summary>
	/// Dictionary.Add throws ArgumentException on an existing key, so fs must not already hold any
	/// of these keys when this runs.
	/// </summary>
	public virtual void Serialize(Dictionary<string, object> fs)
	{
		fs.Add("keyName", keyName);
		fs.Add("health", health);
		fs.Add("visionRange", visionRange);
		fs.Add("speed", speed);
		fs.Add("armor", armor);
		fs.Add("magicResistance", magicResistance);
		fs.Add("attackDamage", attackDamage);
		fs.Add("attackRange", attackRange);
		fs.Add("projectileSpeed", projectileSpeed);
		fs.Add("attackSpeed", attackSpeed);
		fs.Add("windUpPercentage", windUpPercentage);
		fs.Add("isMelee", isMelee);
		fs.Add("abilityPower", abilityPower);
		fs.Add("abilityHaste", abilityHaste);
		fs.Add("gold", gold);
	}

	/// <summary>
	/// Reads the same keys Serialize writes, so renaming a key on one side only leaves the field at
	/// its default on load.
	/// </summary>
	public virtual void Deserialize(Dictionary<string, object> fs)
	{
		keyName = FSConverter.ToString("keyName", fs, "", true);
		health = FSConverter.ToInt("health", fs, 0, true);
		visionRange = FSConverter.ToFloat("visionRange", fs, 0f, true);
		speed = FSConverter.ToInt("speed", fs, 0, true);
		armor = FSConverter.ToInt("armor", fs, 0, true);
		magicResistance = FSConverter.ToInt("magicResistance", fs, 0, true);
		attackDamage = FSConverter.ToInt("attackDamage", fs, 0, true);
		attackRange = FSConverter.ToFloat("attackRange", fs, 0f, true);
		projectileSpeed = FSConverter.ToFloat("projectileSpeed", fs, 0f, true);
		attackSpeed = FSConverter.ToFloat("attackSpeed", fs, 0f, true);
		windUpPercentage = FSConverter.ToFloat("windUpPercentage", fs, 0f, true);
		isMelee = FSConverter.ToBool("isMelee", fs, false, true);
		abilityPower = FSConverter.ToInt("abilityPower", fs, 0, true);
		abilityHaste = FSConverter.ToInt("abilityHaste", fs, 0, true);
		gold = FSConverter.ToInt("gold", fs, 0, true);
	}
}
