/// <summary>
/// Pairs a casteable with its cast data; both constructor arguments are optional.
/// </summary>
public class CastingArgs
{
   public BaseCasteable BaseCasteable;
   public CastData CastData;

   public CastingArgs(BaseCasteable baseCasteable = null, CastData castData = default)
   {
      BaseCasteable = baseCasteable;
      CastData = castData;
   }
}
