/// <summary>
/// A cast indication that is set up from a CastData through Initialize.
/// </summary>
public interface ICastIndication
{
    void Initialize(CastData castData);
}
