// Part of the host example: the warm-up OFFENSIVE_KITTING and the smite, peeling and laning microgames, their prefabs
// as the game's prefab files make them, and their scripted players.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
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
            // SMITE_MICROGAME(_PRO): each round a jungle monster stands by the champion, ranged ally champions auto-attack
            // it, and the player's smite (the summoner spell its training definition gives) must finish it.
            DefinePrefab("SmiteMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(SmiteMicrogameManager));
                var monsters = Node<SmiteMicrogameTargetSpawner>("TargetSpawner", root.transform);
                GameObject spawn = Node("SpawnPoint", monsters.transform);
                spawn.transform.localPosition = new Vector3(0f, 0f, 3f);
                Set(monsters, "_spawnPoint", spawn.transform);
                Set(monsters, "_nashorPrefab", Prefab("SmiteMonster"));
                var nashor = ScriptableObject.CreateInstance<ActorScriptableObject>();
                Set(nashor, "_actorSO", new ActorSO { keyName = "NASHOR", health = 3000, speed = 0, armor = 0, attackRange = 200f, attackSpeed = 0.5f, isMelee = true, gold = 100 });
                Set(monsters, "_nashorSO", nashor);
                var allies = Node<SmiteMicrogameAllySpawner>("AllySpawner", root.transform);
                GameObject points = Node("AllySpawnPoints", allies.transform);
                Node("AllySpawnPoint", points.transform).transform.localPosition = new Vector3(-3f, 0f, 3f);
                Set(allies, "_alliesSpawnPoints", points.transform);
                Set(root.GetComponent<SmiteMicrogameManager>(), "_targetSpawner", monsters);
                Set(root.GetComponent<SmiteMicrogameManager>(), "_alliesSpawner", allies);
                return root;
            });
            // The jungle monster (missing art: no model): an actor the mouse ray picks (layer 11).
            DefinePrefab("SmiteMonster", () =>
            {
                GameObject monster = new GameObject("SmiteMonster");
                monster.SetActive(false);
                monster.tag = Actor.MONSTERS_TAG;
                // Its blank death clip ends its death (DestroyGameObject) and so the round.
                Node("Actor", monster.transform, typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController = Kiting.Animations();
                var outline = Node<Outline>("Outline", monster.transform);
                monster.AddComponent<CapsuleCollider>();
                GameObject selection = Node("Selection", monster.transform, typeof(SphereCollider), typeof(SelectionPriority));
                selection.layer = 11;
                selection.GetComponent<SphereCollider>().radius = 1f;
                Node("Pathfinder", monster.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
                var data = ScriptableObject.CreateInstance<ActorDataSO>();
                data.ActorType = ActorType.Monster;
                data.Keyname = "NASHOR";
                Set(monster.AddComponent<SmiteMicrogameTarget>(), "_actorDataSo", data);
                monster.GetComponent<SmiteMicrogameTarget>().outline = outline;
                monster.SetActive(true);
                return monster;
            });
            // Smite: targeted, in range 500 (its range ring for normal cast); its damage the DamageEffect beside it (the manager sets it to the
            // threshold), and a SpellEffect, the mark by which the manager tells a smite from the allies' attacks.
            DefinePrefab("SummonerSpellSmite", () =>
            {
                GameObject smite = Node("SummonerSpellSmite", null, typeof(SummonerSpellSmite), typeof(DamageEffect), typeof(SpellEffect));
                var data = ScriptableObject.CreateInstance<SpellDataSO>();
                data.spellType = SpellType.Smite;
                data.coolDown = 5f;
                var casting = ScriptableObject.CreateInstance<TargetedCastingDataSO>();
                casting.targetingRange = 500f;
                data.castingData = casting;
                Set(smite.GetComponent<SummonerSpellSmite>(), "_casteableData", data);
                Attacks.Indicators(smite, new string[0], "PreCastIndicatorRange");
                return smite;
            });
            // One more summoner spell in the factory's configuration.
            var summoners = Resources.Load<SummonerSpellFactoryConfiguration>("BuffsFactory/SummonersFactoryConfiguration");
            Set(summoners, "_summonersPrefabs", ((BaseSummonerSpell[])Get(summoners, "_summonersPrefabs")).Append(Prefab("SummonerSpellSmite").GetComponent<BaseSummonerSpell>()).ToArray());
        }

        /// <summary>OFFENSIVE_KITTING: a move-click on the sphere while it is inside the orb's attack range.</summary>
        public static void PlayOffensiveKiting()
        {
            var manager = Object.FindObjectOfType<OFFENSIVE_KITTINGWarmupManager>();
            if (manager == null || !manager.enabled) return;
            OFFENSIVE_KITTINGRedSphere sphere = Object.FindObjectsOfType<OFFENSIVE_KITTINGRedSphere>().FirstOrDefault(s => s.CanDestroy() && !s.CollidesWithPlayer());
            if (sphere != null) Flow.PointAndPress(sphere.transform.position, KeyAction.evtPlayerMoveClick);
        }

        /// <summary>SMITE_MICROGAME(_PRO): the smite key with the cursor on the monster once its health is within smite
        /// damage.</summary>
        public static void PlaySmite()
        {
            var manager = Object.FindObjectOfType<SmiteMicrogameManager>();
            if (manager == null || !manager.enabled) return;
            SmiteMicrogameTarget monster = manager.GetTarget();
            if (monster == null || !monster.InSmiteThreshold() || monster.GetState() == ActorStates.Dead || Time.frameCount % 5 != 0) return;
            CastingSlot slot = MobaTrainingParent.GetChampionPlayer().SpellCasterManager.castingSlots.FirstOrDefault(s => s?.BaseCasteable is SummonerSpellSmite);
            if (slot == null) return;
            Flow.WithCameraHeld(() => Attacks.Cast(monster.transform.position, slot));
        }
    }
}
