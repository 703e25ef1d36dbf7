/// <summary>
/// A static holder for the parameterless BodyStateChanged delegate type, with no other members.
/// </summary>
public static class BodyStateChangedEventClass
{
    public delegate void BodyStateChanged();
}
