/// <summary>
/// Holds two float settings and writes them into a string-keyed dictionary under keys named after
/// the fields, then reads both back through FSConverter.ToFloat with a zero default.
/// </summary>
public class AbilitiesTurretDefinition: IFSSerializable
{
	public float timeBetweenAbilities;
	public float skillShotOffsetAttack;
	
	public void Serialize(System.Collections.Generic.Dictionary<string, object> fs)
	{
		fs.Add("timeBetweenAbilities", timeBetweenAbilities);
		fs.Add("skillShotOffsetAttack", skillShotOffsetAttack);
	}

	public void Deserialize(System.Collections.Generic.Dictionary<string, object> fs)
	{
		timeBetweenAbilities = FSConverter.ToFloat("timeBetweenAbilities", fs, default(float), true);
		skillShotOffsetAttack = FSConverter.ToFloat("skillShotOffsetAttack", fs, default(float), true);
	}
}
