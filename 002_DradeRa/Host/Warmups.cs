// Part of the host example: the prefabs of more warm-up trainings (their managers with spawners, targets and scene
// objects, as the game's prefab files make them), and their scripted players.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Warmups
    {
        public static void DefinePrefabs()
        {
            // AIM_SIMULATOR: coloured targets bounce around the screen; each ability shoots a sphere of its colour from
            // the player in the middle towards the cursor.
            DefinePrefab("AimWarmUp2Manager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AimWarmUp2Manager));
                var manager = root.GetComponent<AimWarmUp2Manager>();
                // One colour for each ColorType, in its order (Blue, White, Orange, Green).
                manager.Colors = new[] { Color.blue, Color.white, new Color(1f, 0.5f, 0f), Color.green }
                    .Select((c, i) => new TargetColors { _colorType = (ColorType)i, MinionBackgroundColor = c, MinionImageColor = c }).ToList();
                manager._sphereProjectilePrefab = Prefab("AimSimulatorProjectile").GetComponent<AimSimulatorProjectile>();
                Set(manager, "playerTransform", Node("Player", root.transform).transform);
                manager.abilities = Enumerable.Range(1, 4).Select(i => Node<AimSimulatorAbilityController>("Ability" + i, root.transform)).ToArray();
                manager.BasicSpawner = Spawner(root, "AimSimulatorTarget", 4f);
                return root;
            });
            DefinePrefab("AimSimulatorTarget", () =>
            {
                var target = Node<AimSimulatorTarget>("AimSimulatorTarget", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                Set(target, "_background", Node<Image>("Background", target.transform));
                target._minionImage = Node<Image>("Minion", target.transform);
                Set(target, "_canvasGroup", Node<CanvasGroup>("Canvas", target.transform));
                return target.gameObject;
            });
            DefinePrefab("AimSimulatorProjectile", () =>
            {
                var sphere = Node<AimSimulatorProjectile>("AimSimulatorProjectile", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                sphere.GetComponent<CircleCollider2D>().isTrigger = true;
                sphere.tag = "Projectile";
                sphere._background = Node<Image>("Background", sphere.transform);
                return sphere.gameObject;
            });

            // VISUAL_PRECISION: circles grow and shrink; a click on a target (not a trap) scores by its distance from
            // the centre.
            DefinePrefab("MousePrecisionManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(MousePrecisionManager));
                var manager = root.GetComponent<MousePrecisionManager>();
                manager.basicSpawner = Spawner(root, "MousePrecisionTarget", 3.5f);
                manager.mouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                return root;
            });
            DefinePrefab("MousePrecisionTarget", () =>
            {
                var target = Node<MousePrecisionClickTarget>("MousePrecisionTarget", null, typeof(SpriteRenderer), typeof(CircleCollider2D));
                Set(target, "_spriteRenderer", target.GetComponent<SpriteRenderer>());
                Set(target, "_successSprite", Prefab("PrecisionSprite"));
                Set(target, "_mistakeSprite", Prefab("PrecisionSprite"));
                target.targetMouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                return target.gameObject;
            });
            DefinePrefab("PrecisionSprite", () => Node("PrecisionSprite", null, typeof(SpriteRenderer)));
        }

        /// <summary>A spawner of a prefab in a circle around the middle of the screen.</summary>
        static BasicSpawner Spawner(GameObject root, string prefab, float radius)
        {
            var spawner = Node<BasicSpawner>("Spawner", root.transform, typeof(SpawnCircleArea));
            spawner.GetComponent<SpawnCircleArea>().circleradius = radius;
            Set(spawner, "_prefab", Prefab(prefab));
            return spawner;
        }

        // ---------- scripted players ----------

        /// <summary>AIM_SIMULATOR: while no sphere is in flight, shoot the ability of a target's colour where the sphere
        /// meets the moving target, when no target of another colour stands in the way.</summary>
        public static void PlayAimSimulator()
        {
            var manager = Object.FindObjectOfType<AimWarmUp2Manager>();
            if (manager == null || Object.FindObjectOfType<AimSimulatorProjectile>() != null) return;
            float speed = (float)Get(manager, "_speedProjectile");
            var targets = Object.FindObjectsOfType<AimSimulatorTarget>();
            foreach (AimSimulatorTarget target in targets)
            {
                AimSimulatorAbilityController ability = manager.abilities.FirstOrDefault(a => a.colorType == target.TargetColor._colorType && !a._isCooldown);
                if (ability == null) continue;
                // The sphere leaves after the cursor move and the key press (three frames).
                Vector2 v = target.GetComponent<Rigidbody2D>().velocity;
                Vector2 p = (Vector2)target.transform.position + v * 3f * Player.FrameTime;
                float t = 0f;
                for (int i = 0; i < 5; i++) t = (p + v * t).magnitude / speed;
                Vector2 aim = p + v * t;
                if (Mathf.Abs(aim.x) > 8f || Mathf.Abs(aim.y) > 4.5f) continue;
                bool blocked = targets.Any(o => o != target && o.TargetColor._colorType != target.TargetColor._colorType && Near(o.transform.position, aim));
                if (blocked) continue;
                Flow.PointAndPress(aim, ability.keyAction);
                return;
            }
        }

        /// <summary>Whether a point lies near the segment from the middle of the screen to the aim point.</summary>
        static bool Near(Vector2 point, Vector2 aim)
        {
            float along = Mathf.Clamp01(Vector2.Dot(point, aim) / aim.sqrMagnitude);
            return (point - aim * along).magnitude < 1.2f;
        }

        /// <summary>VISUAL_PRECISION: click the middle of each target (never a trap) once it has grown.</summary>
        public static void PlayVisualPrecision()
        {
            MousePrecisionClickTarget target = Object.FindObjectsOfType<MousePrecisionClickTarget>()
                .FirstOrDefault(t => t.name == "Target" && t.GetComponent<CircleCollider2D>().enabled && (float)Get(t, "_reactionTimer") > 0.5f);
            if (target != null) Flow.PointAndPress(target.transform.position, KeyAction.evtPlayerMoveClick);
        }
    }
}
