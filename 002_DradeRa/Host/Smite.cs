// Part of the host example: the warm-up OFFENSIVE_KITTING and the smite, peeling and laning microgames, their prefabs
// as the game's prefab files make them, and their scripted players.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Smite
    {
        public static void DefinePrefabs()
        {
            // OFFENSIVE_KITTING: a red sphere roams the screen; a click on it while it is inside the attack range around
            // the player's orb (which stands still in the middle) hits it, touching the orb or fading out is a miss.
            DefinePrefab("OFFENSIVE_KITTINGWarmupManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(OFFENSIVE_KITTINGWarmupManager));
                var manager = root.GetComponent<OFFENSIVE_KITTINGWarmupManager>();
                GameObject orb = Node("PlayerOrb", root.transform, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PlayerSphereWarmupMovement));
                orb.tag = "Player";
                orb.GetComponent<CircleCollider2D>().radius = 0.5f;
                Set(orb.GetComponent<PlayerSphereWarmupMovement>(), "mouseHitPrefab", Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>());
                orb.GetComponent<PlayerSphereWarmupMovement>().enabled = false;
                var range = Node<CircleCollider2D>("AttackRange", orb.transform);
                range.isTrigger = true;
                range.radius = 2.5f;
                manager.PlayerOrb = orb.GetComponent<PlayerSphereWarmupMovement>();
                manager._spawner = Node<BasicSpawner>("Spawner", root.transform, typeof(SpawnCircleArea));
                manager._spawner.GetComponent<SpawnCircleArea>().circleradius = 4f;
                Set(manager._spawner, "_prefab", Prefab("OFFENSIVE_KITTINGRedSphere"));
                return root;
            });
            DefinePrefab("OFFENSIVE_KITTINGRedSphere", () =>
            {
                var sphere = Node<OFFENSIVE_KITTINGRedSphere>("OFFENSIVE_KITTINGRedSphere", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
                sphere.GetComponent<CircleCollider2D>().isTrigger = true;
                sphere.GetComponent<CircleCollider2D>().radius = 0.4f;
                Set(sphere, "_spriteRenderer", sphere.GetComponent<SpriteRenderer>());
                return sphere.gameObject;
            });
        }

        /// <summary>OFFENSIVE_KITTING: a move-click on the sphere while it is inside the orb's attack range.</summary>
        public static void PlayOffensiveKiting()
        {
            var manager = Object.FindObjectOfType<OFFENSIVE_KITTINGWarmupManager>();
            if (manager == null || !manager.enabled) return;
            OFFENSIVE_KITTINGRedSphere sphere = Object.FindObjectsOfType<OFFENSIVE_KITTINGRedSphere>().FirstOrDefault(s => s.CanDestroy() && !s.CollidesWithPlayer());
            if (sphere != null) Flow.PointAndPress(sphere.transform.position, KeyAction.evtPlayerMoveClick);
        }
    }
}
