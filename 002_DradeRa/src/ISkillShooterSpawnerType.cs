/// <summary>
/// Supplies a dummy speed as an int; with no access modifier the interface is internal to its
/// assembly.
/// </summary>
interface ISkillShooterSpawnerType
{
    int GetDummySpeed();
}
