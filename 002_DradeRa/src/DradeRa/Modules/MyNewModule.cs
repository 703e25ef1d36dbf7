/*
 * Logic module whose start, tick and end hooks only call the base versions, adding no behaviour;
 * the two aliases let UnityEngine's Object and Vector3 be used by short name.
 */
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace DradeRa.Modules
{
    [Modules.ModuleInfo("Logic", "My New Module", "wdwdw")]
    [UnityEngine.CreateAssetMenuAttribute(menuName = "Training/Modules/Logic/My New Module", fileName = "MyNewModule")]
    public class MyNewModule : LogicTModule
    {
        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
        }
        
        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        public override void OnTrainingEnd()
        {
            base.OnTrainingEnd();
        }
    }
}
