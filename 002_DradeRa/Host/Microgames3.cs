// Part of the host example: more MOBA microgames on the MicrogameScene, made as the game's prefab files make them.
using UnityEngine;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Microgames3
    {
        public static void DefinePrefabs()
        {
            // SHOOT_DODGE: enemy champions spawned in a ring around the manager chase and cast at the player, who shoots back.
            DefinePrefab("AimDodgeManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AimDodgeManager));
                Set(root.AddComponent<RandomPositionCircularArea>(), "_radiusRange", new RangeValues(9f, 13f));
                root.AddComponent<ChasingCastersSpawner>();
                return root;
            });
        }

        /// <summary>SHOOT_DODGE, one frame: dodges what is cast at the champion, and shoots the Q at the nearest enemy.</summary>
        public static void PlayShootDodge()
        {
            AiMicrogame.PlayDodge();
            Flow.ShootNearestEnemy();
        }
    }
}
