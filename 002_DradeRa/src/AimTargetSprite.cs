/// <summary>
/// Two aim target sprite choices: Default is 0 and WrongClick is 1.
/// </summary>
public enum AimTargetSprite
{
    Default,
    WrongClick
}
