// Part of the host example: the prefabs of the MOBA microgames, made as the game's prefab files make them.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Microgame
    {
        /// <summary>The MicrogameScene's objects besides the score HUD: the MOBA HUD's parts, the settings handler, the
        /// ground the mouse ray hits and the playable areas.</summary>
        public static GameObject[] SceneObjects(GameObject hud)
        {
            // The actors' health bars and the damage numbers (missing art: no bar or text graphics).
            var elements = Node<CanvasUIElementsSpawner>("UIElementsCanvas", hud.transform);
            Set(elements, "_healthBarChampion", Prefab("HealthBar"));
            Set(elements, "_healthBarEpicMonster", Prefab("HealthBar"));
            Set(elements, "_attackDamageUI", Prefab("AttackDamageUI"));
            Set(elements, "_minionAggro", Prefab("MinionAggro"));
            Set(elements, "_attackGoldUI", Prefab("AttackDamageUI"));
            Set(elements, "_levelUpUI", Prefab("AttackDamageUI"));
            Set(elements, "_patienceBar", Prefab("PatienceBar"));
            Set(elements, "_abilityBoxInfo", Prefab("AbilityBox"));
            var controller = hud.GetComponent<HUDController>();
            controller.smiteIndicator = Node("SmiteIndicator", hud.transform);
            Node("Amount", controller.smiteIndicator.transform, typeof(TextMeshProUGUI));
            Node("IdleCounter", hud.transform, typeof(IdleCounter));
            // On an object of its own: the results screen hides it.
            var settings = Node<SettingsPopUpHandler>("SettingsPopUpHandler", null);
            Set(settings, "_settingsMode", SettingsPopUp.SettingsMode.MOBA);
            // The map's floor: the mouse ray (layer 11) finds the point under the cursor on the "Terrain" tag.
            GameObject ground = Node("Terrain", null);
            ground.tag = "Terrain";
            ground.layer = 11;
            var floor = ground.AddComponent<BoxCollider>();
            floor.center = new Vector3(0f, -0.5f, 0f);
            floor.size = new Vector3(240f, 1f, 240f);
            GameObject environment = Node("Environment", null, typeof(MicrogameEnvironmentSetter));
            // The move-click marker (missing art: blank sprites).
            var marker = Node("AimTarget", null, typeof(SpriteRenderer), typeof(Animator), typeof(AimTargetController));
            Set(marker.GetComponent<AimTargetController>(), "_sprites", new List<Sprite> { BlankSprite(), BlankSprite() });
            return new[] { settings.gameObject, ground, environment, marker };
        }

        public static void DefinePrefabs()
        {
            Attacks.DefinePrefabs();
            // The skill shooter: its manager spawns roaming dummies in a ring around itself.
            DefinePrefab("AimMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AimMicrogameManager));
                var area = root.AddComponent<RandomPositionCircularArea>();
                Set(area, "_radiusRange", new RangeValues(2f, 6f));
                var spawner = root.AddComponent<AimMicrogameSpawner>();
                spawner.simpleDummyPrefab = Prefab("RoamingDummy");
                var minion = ScriptableObject.CreateInstance<ActorScriptableObject>();
                Set(minion, "_actorSO", new ActorSO { keyName = "Dummy", health = 100, speed = 300, isMelee = true });
                spawner.SetDefaultMinionActor(minion);
                return root;
            });
            // The champion the player plays: its abilities are prefabs, each with its data (missing art: no model). The Q: a
            // projectile along the aimed direction (range, speed and width in game units) whose hit's damage takes down a dummy.
            DefinePrefab("EzrealQ", () =>
            {
                GameObject q = Attacks.SkillShot("EzrealQ", AbilityType.AbilityQ, 1f, 1200f, 2000f, 120f, typeof(EzrealQ));
                ((AbilityDataSO)Get(q.GetComponent<EzrealQ>(), "_casteableData")).cooldownAimMicrogame = 0.5f;
                Set(q.AddComponent<DamageEffect>(), "_damage", 100f);
                return q;
            });
            DefinePrefab("EzrealQProjectile", () =>
            {
                GameObject projectile = new GameObject("EzrealQProjectile");
                projectile.SetActive(false);
                projectile.AddComponent<SphereCollider>().isTrigger = true;
                projectile.AddComponent<Rigidbody>().isKinematic = true;
                projectile.AddComponent<Projectile>();
                projectile.AddComponent<ProjectileMovementDispatcher>();
                projectile.AddComponent<DirectionalProjectileMovementController>();
                projectile.AddComponent<ProjectileCollisionDetection>();
                projectile.AddComponent<ProjectileDestroyOnReachedDestination>();
                // Destroyed on its pawn's maxHitsToDestroy-th hit (1: a skill shot stops on its first target).
                projectile.AddComponent<ProjectileActorHitsToDestroy>();
                projectile.SetActive(true);
                return projectile;
            });
            DefinePrefab("Ezreal", () =>
            {
                var data = ScriptableObject.CreateInstance<ChampionDataSO>();
                data.Keyname = "Ezreal";
                data.ActorType = ActorType.Champion;
                // The aim drills count his Q and W (AimMicrogameManager's Ezreal W).
                data.AimAbilities = AbilityType.AbilityQ | AbilityType.AbilityW;
                data.AttackData = Attacks.Attack(false);
                data.AbilitySlots[0] = new AbilitySlot { baseCasteablePrefab = Prefab("EzrealQ").GetComponent<EzrealQ>() };
                data.AbilitySlots[1] = new AbilitySlot { baseCasteablePrefab = Prefab("EzrealW").GetComponent<BaseCasteable>() };
                data.AbilitySlots[2] = new AbilitySlot { baseCasteablePrefab = Prefab("EzrealE").GetComponent<EzrealE>() };
                GameObject champion = new GameObject("Ezreal");
                champion.SetActive(false);
                // The champion prefabs are tagged Player: the player's actor registers itself as the champion player
                // when it is initialised (ChampionFactory re-tags enemies and allies before that).
                champion.tag = "Player";
                Node("Actor", champion.transform, typeof(Animator));
                champion.AddComponent<CapsuleCollider>();
                Node("Pathfinder", champion.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
                Set(champion.AddComponent<ChampionController>(), "_actorDataSo", data);
                champion.AddComponent<SpellCasterManager>();
                champion.SetActive(true);
                return champion;
            });
            // The mid arenas' walls, which the roaming dummies look for (MobaMapObstaclesManager loads Resources/Obstacles).
            foreach (string name in new[] { "ObstacleCircle", "ObstacleSquare" })
            {
                DefinePrefab(name, () =>
                {
                    GameObject arena = new GameObject(name);
                    foreach (Vector3 side in new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
                    {
                        GameObject wall = Node("Wall", arena.transform);
                        wall.layer = LayerMask.NameToLayer("MinionObstacle");
                        wall.transform.position = side * 9f;
                        wall.AddComponent<BoxCollider>().size = new Vector3(side.x == 0f ? 18f : 1f, 2f, side.z == 0f ? 18f : 1f);
                    }
                    return arena;
                });
                FrameLoop.RegisterResource("Obstacles/" + name, Prefab(name));
            }
            var aimTarget = ScriptableObject.CreateInstance<AimTargetConfig>();
            aimTarget.coloronRangeWaterfall = new List<ColorInRange> { new ColorInRange(0, Color.white) };
            FrameLoop.RegisterResource("AimTargetConfig", aimTarget);
            DefinePrefab("HealthBar", () => Node("HealthBar", null, typeof(CanvasGroup), typeof(HealthBarUIElement)));
            DefinePrefab("AttackDamageUI", () =>
            {
                GameObject damage = Node("AttackDamageUI", null);
                Node("Text", damage.transform, typeof(CanvasGroup), typeof(TextUIElement));
                return damage;
            });
            // The champions' range display (ResourcesFactory): its ground circle and texture (missing art).
            DefinePrefab("AttackArea", () => Node("AttackArea", null, typeof(MeshRenderer)));
            FrameLoop.RegisterResource("AttackArea", Prefab("AttackArea"));
            FrameLoop.RegisterResource("RangedRangeDisplay", new Texture2D(1, 1));
            // ChampionManager.LoadChampion loads a champion's prefab from Resources/Champions.
            FrameLoop.RegisterResource("Champions/Ezreal", Prefab("Ezreal"));
            DefinePrefab("RoamingDummy", () => DummyPrefab("RoamingDummy"));
        }

        /// <summary>A dummy actor (missing art: no model), with what a drill adds to it.</summary>
        internal static GameObject DummyPrefab(string name, System.Action<GameObject> add = null)
        {
            GameObject dummy = new GameObject(name);
            dummy.SetActive(false);
            dummy.tag = "Enemies";
            dummy.AddComponent<CapsuleCollider>();
            Node("Pathfinder", dummy.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
            var data = ScriptableObject.CreateInstance<ActorDataSO>();
            data.ActorType = ActorType.Dummy;
            data.Keyname = "Dummy";
            Set(dummy.AddComponent<Actor>(), "_actorDataSo", data);
            add?.Invoke(dummy);
            dummy.SetActive(true);
            return dummy;
        }

        static Sprite BlankSprite() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    }
}
