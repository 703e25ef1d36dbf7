/// <summary>
/// A skillshot ability whose Awake and Start only call the base versions.
/// </summary>
public class BlitzcrankQ : AbilitySkillshot
{
   protected override void Awake()
   {
      base.Awake();
   }

   protected override void Start()
   {
      base.Start();
   }
}
