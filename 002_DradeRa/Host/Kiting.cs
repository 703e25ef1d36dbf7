// Part of the host example: the kiting microgames on the MicrogameScene (KITING_0, KITING_DODGE, DEFENSIVE_KITING,
// OFFENSIVE_KITING_MICROGAME, AIM_KITING, AIM_DODGE_KITTING), made as the game's prefab files make them. Their enemies
// are the AI champions of the operator's catalogue (melee Fiora, the ranged caster Nidalee), which auto-attack the
// player through the game's own attack handler.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Kiting
    {
        public static void DefinePrefabs()
        {
            // The melee AI champion (missing art: no model): its data names it, the catalogue document gives its stats; her Q
            // and W (Attacks.cs) in their slots.
            DefinePrefab("Fiora", () =>
            {
                GameObject fiora = Champion("Fiora", "FioraQ", true);
                var data = (ChampionDataSO)Get(fiora.GetComponent<ChampionController>(), "_actorDataSo");
                data.AbilitySlots[1] = new AbilitySlot { baseCasteablePrefab = Prefab("FioraW").GetComponent<BaseCasteable>() };
                return fiora;
            });
            FrameLoop.RegisterResource("Champions/Fiora", Prefab("Fiora"));

            // The ranged AI caster (missing art: no model) and its skill shot, a spear along the aimed direction.
            DefinePrefab("NidaleeQ", () => SkillShot("NidaleeQ", 1f, 1500f, 1300f, 80f, 50f));
            DefinePrefab("Nidalee", () => Champion("Nidalee", "NidaleeQ"));
            FrameLoop.RegisterResource("Champions/Nidalee", Prefab("Nidalee"));

            // KITING_DODGE: a melee champion walks at the player while a ranged caster, out of reach, throws skill shots.
            DefinePrefab("KitingDodgeManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(KitingDodgeManager));
                var spawner = Node<KitingDodgeSpawner>("EnemySpawner", root.transform);
                Set(spawner, "_enemyPositions", new[] { Slot(spawner.transform, Vector3.zero), Slot(spawner.transform, new Vector3(4f, 0f, -3f)),
                    Slot(spawner.transform, new Vector3(-4f, 0f, -3f)) });
                Set(root.GetComponent<KitingDodgeManager>(), "_spawnerEnemy", spawner);
                Set(root.GetComponent<KitingDodgeManager>(), "_distanceOfLane", 18f);
                return root;
            });

            // AIM_KITING: a spell-shielded melee champion (auto-attacks only) walks at the player while dummies roam
            // around the champion for its skill shot.
            DefinePrefab("AimKitingManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AimKitingManager));
                var manager = root.GetComponent<AimKitingManager>();
                var spawner = Node<AimKitingSpawner>("EnemySpawner", root.transform);
                Set(spawner, "_enemyPositions", new[] { Slot(spawner.transform, Vector3.zero) });
                Set(manager, "_spawnerEnemy", spawner);
                Set(manager, "_distanceOfLane", 18f);
                DummySpawner dummies = Dummies(root);
                Set(manager, "_dummySpawner", dummies);
                manager._dummySpawnerObject = dummies.gameObject;
                return root;
            });
            // AIM_DODGE_KITTING: as AIM_KITING, with a spawner on each side (0 blue, 1 red) and the abilities left off.
            DefinePrefab("AimDodgeKitingManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AimDodgeKitingManager));
                var manager = root.GetComponent<AimDodgeKitingManager>();
                manager.spawners = new[] { "Blue", "Red" }.Select(side =>
                {
                    var spawner = Node<AimDodgeKitingSpawner>("EnemySpawner" + side, root.transform);
                    Set(spawner, "_enemyPositions", new[] { Slot(spawner.transform, Vector3.zero) });
                    return spawner;
                }).ToArray();
                Set(manager, "_distanceOfLane", 18f);
                manager._dummySpawner = Dummies(root);
                return root;
            });
            // OFFENSIVE_KITING_MICROGAME: an AI champion flees from the player to its tower at the top lane.
            DefinePrefab("OffensiveKitingMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(OffensiveKitingMicrogameManager));
                Set(root.GetComponent<OffensiveKitingMicrogameManager>(), "_spawnerEnemy", Node<OffensiveKitingMicrogameSpawner>("EnemySpawner", root.transform));
                Set(root.GetComponent<OffensiveKitingMicrogameManager>(), "_enemyTower", Node("EnemyTower", root.transform).transform);
                return root;
            });
            // The spell shield buff the aim drills give their champions: Spacing.cs adds it to Resources/BuffsFactory.

            // KITING_0: waves of melee champions, in slots before the mid lane's first tower, walk at the player.
            DefinePrefab("KitingMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(KitingMicrogameManager));
                var spawner = Node<KitingMicrogameSpawner>("EnemySpawner", root.transform);
                Set(spawner, "_enemyPositions", new[] { Slot(spawner.transform, Vector3.zero) });
                Set(root.GetComponent<KitingMicrogameManager>(), "_spawnerEnemy", spawner);
                Set(root.GetComponent<KitingMicrogameManager>(), "_distanceOfLane", 18f);
                return root;
            });
            // DEFENSIVE_KITING: melee champions and minions come at the player in the mid circle from points around it.
            DefinePrefab("DefensiveKitingManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(DefensiveKitingManager));
                var champions = Node<ChasingChampionSpawner>("MeleeSpawner", root.transform, typeof(SpawnPositionsAwayFromPlayer));
                Set(champions, "_roamingChampionsKeyName", new[] { "Fiora" });
                Ring(champions.gameObject);
                var minions = Node<ChasingMinionSpawner>("MinionSpawner", root.transform, typeof(SpawnPositionsAwayFromPlayer));
                Set(minions, "_chasingMinionPrefab", Prefab("ChasingMinion"));
                var minion = ScriptableObject.CreateInstance<ActorScriptableObject>();
                Set(minion, "_actorSO", new ActorSO { keyName = "MINION.SOLDIER", health = 300, speed = 325, attackDamage = 10, attackRange = 110f, attackSpeed = 1f, isMelee = true });
                Set(minions, "_defaultMinionActorDefinition", minion);
                Ring(minions.gameObject);
                Set(root.GetComponent<DefensiveKitingManager>(), "_meleeSpawner", champions);
                Set(root.GetComponent<DefensiveKitingManager>(), "_minionSpawner", minions);
                return root;
            });
            // The chasing minion (missing art: no model), selectable by the mouse ray like the lane minions.
            DefinePrefab("ChasingMinion", () =>
            {
                GameObject minion = new GameObject("ChasingMinion");
                minion.SetActive(false);
                minion.tag = "Enemies";
                Node("Actor", minion.transform, typeof(Animator));
                Node("Outline", minion.transform, typeof(Outline));
                minion.AddComponent<CapsuleCollider>();
                Selection(minion);
                Node("Pathfinder", minion.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
                var data = ScriptableObject.CreateInstance<ActorDataSO>();
                data.ActorType = ActorType.Minion;
                data.Keyname = "MINION.SOLDIER";
                data.AttackData = Attacks.Attack(true);
                Set(minion.AddComponent<Actor>(), "_actorDataSo", data);
                minion.SetActive(true);
                return minion;
            });
            // The lane walls the kiting drills put up (MobaMapObstaclesManager loads Resources/Obstacles).
            foreach (string name in new[] { "ObstacleLine", "ObstacleSmall", "Obstacle" })
            {
                DefinePrefab(name, () => new GameObject(name));
                FrameLoop.RegisterResource("Obstacles/" + name, Prefab(name));
            }
        }

        /// <summary>The dummy spawner of the aim drills: roaming dummies in a ring around it.</summary>
        static DummySpawner Dummies(GameObject root)
        {
            var dummies = Node<DummySpawner>("DummySpawner", root.transform, typeof(RandomPositionCircularArea));
            Set(dummies.GetComponent<RandomPositionCircularArea>(), "_radiusRange", new RangeValues(3f, 7f));
            dummies.Dummy = Prefab("RoamingDummy");
            var dummy = ScriptableObject.CreateInstance<ActorScriptableObject>();
            Set(dummy, "_actorSO", new ActorSO { keyName = "Dummy", health = 100, speed = 300, isMelee = true });
            Set(dummies, "_defaultMinionActor", dummy);
            return dummies;
        }

        /// <summary>An AI champion's prefab, as the player's (Microgame.cs) but with its own data, its auto-attack (a melee
        /// swing or a projectile) and, when given, its Q.</summary>
        internal static GameObject Champion(string key, string q, bool melee = false)
        {
            var data = ScriptableObject.CreateInstance<ChampionDataSO>();
            data.Keyname = key;
            data.ActorType = ActorType.Champion;
            data.AttackData = Attacks.Attack(melee);
            if (q != null)
            {
                data.AimAbilities = AbilityType.AbilityQ;
                data.AbilitySlots[0] = new AbilitySlot { baseCasteablePrefab = Prefab(q).GetComponent<BaseCasteable>() };
            }
            GameObject champion = new GameObject(key);
            champion.SetActive(false);
            champion.tag = "Player";
            Node("Actor", champion.transform, typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController = Animations();
            champion.AddComponent<CapsuleCollider>();
            Selection(champion);
            Node("Pathfinder", champion.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
            Set(champion.AddComponent<ChampionController>(), "_actorDataSo", data);
            champion.AddComponent<SpellCasterManager>();
            champion.SetActive(true);
            return champion;
        }

        /// <summary>An AI champion's Q: a skill shot along the aimed direction (range, speed and width in game units) whose hit
        /// deals its damage.</summary>
        internal static GameObject SkillShot(string name, float coolDown, float range, float speed, float width, float damage, System.Type ability = null)
        {
            GameObject q = Attacks.SkillShot(name, AbilityType.AbilityQ, coolDown, range, speed, width, ability);
            Set(q.AddComponent<DamageEffect>(), "_damage", damage);
            return q;
        }

        /// <summary>The actor's animations (missing art: blank clips); its death clip ends with the event that the actor's
        /// AnimationEvents relays, which ends its death (DestroyGameObject).</summary>
        internal static RuntimeAnimatorController Animations()
        {
            var death = new AnimationClip { name = "Death", length = 1f, events = new[] { new AnimationEvent { functionName = "DestroyGameObject", time = 1f } } };
            return new RuntimeAnimatorController { animationClips = new[] { death } };
        }

        /// <summary>The mouse ray's target (layer 11): the player's clicks pick the actor through it.</summary>
        internal static void Selection(GameObject actor)
        {
            GameObject selection = Node("Selection", actor.transform, typeof(SphereCollider), typeof(SelectionPriority));
            selection.layer = 11;
            selection.GetComponent<SphereCollider>().radius = 0.6f;
        }

        static Transform Slot(Transform parent, Vector3 local)
        {
            Transform slot = Node("Position", parent).transform;
            slot.localPosition = local;
            return slot;
        }

        /// <summary>Spawn points in a ring of 8 around the spawner (the mid circle), for SpawnPositionsAwayFromPlayer.</summary>
        static void Ring(GameObject spawner)
        {
            Set(spawner.GetComponent<SpawnPositionsAwayFromPlayer>(), "_positions", Enumerable.Range(0, 8)
                .Select(i => Slot(spawner.transform, Quaternion.Euler(0f, 45f * i, 0f) * Vector3.forward * 8f)).ToArray());
            Set(spawner.GetComponent<SpawnPositionsAwayFromPlayer>(), "_playerDistanceToDisable", 5f);
        }

        /// <summary>Kiting, one frame: attack (the move click on an enemy under the cursor) the nearest enemy when the
        /// champion's attack is ready and the enemy is in its range; between attacks, once the attack has gone off, step back
        /// from an enemy that comes close. The camera is held on the champion (its snap key) so the points are on screen.</summary>
        public static void PlayKiting()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            if (champion == null || champion.GetState() == ActorStates.Dead || !champion.IsInputEnabled()) return;
            Actor enemy = Flow.NearestEnemy();
            AttackHandler attack = champion.AttackHandler;
            if (enemy == null || attack.IsAttacking() && !(bool)Get(attack, "_attackExecuted")) return;
            Vector3 away = champion.transform.position - enemy.transform.position;
            away.y = 0f;
            Flow.WithCameraHeld(() =>
            {
                if (!attack.AttackOnCooldown() && champion.IsInAutoAttackRange(enemy))
                    Flow.PointAndPress(enemy.transform.position, KeyAction.evtPlayerMoveClick);
                else if (away.magnitude < 6f)
                    Flow.PointAndPress(champion.transform.position + away.normalized * 3f, KeyAction.evtPlayerMoveClick);
            });
        }

        static float _dodgedAt;

        /// <summary>Kiting under skill shots, one frame: when a caster starts casting at the champion, a move click on a
        /// point aside (across the line from the caster); else kiting.</summary>
        public static void PlayKitingDodge()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            CastAndDieAI caster = Object.FindObjectsOfType<CastAndDieAI>()
                .FirstOrDefault(ai => ai.enabled && Get(ai, "_currentState") is SimpleState s && s.StateName == States.Cast);
            if (champion == null || caster == null || Time.time - _dodgedAt < 1f || !champion.IsInputEnabled())
            {
                PlayKiting();
                return;
            }
            _dodgedAt = Time.time;
            Vector3 line = champion.transform.position - caster.transform.position;
            line.y = 0f;
            Vector3 aside = Flow.Aside(line);
            Flow.WithCameraHeld(() => Flow.PointAndPress(champion.transform.position + aside, KeyAction.evtPlayerMoveClick));
        }

        /// <summary>Kiting with a skill shot, one frame: the Q at the nearest dummy when it is ready, else kiting the
        /// champion (auto-attacks hit champions only).</summary>
        public static void PlayAimKiting()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            Actor dummy = MobaTrainingParent.enemies?.Where(a => a && !(a is ChampionController) && a.GetState() != ActorStates.Dead)
                .OrderBy(a => Vector3.Distance(a.transform.position, champion.transform.position)).FirstOrDefault();
            CastingSlot q = champion != null ? champion.SpellCasterManager.castingSlots.FirstOrDefault(s => s?.BaseCasteable is EzrealQ) : null;
            if (dummy != null && q != null && champion.IsInputEnabled() && !q.BaseCasteable.IsOnCooldown && Time.frameCount % 7 == 0)
                Attacks.Cast(dummy.transform.position, q);
            else
                PlayKiting();
        }

        /// <summary>DEFENSIVE_KITING, one frame: Ghost (the summoner spell its definition gives) when it is ready and an enemy
        /// comes close, else kiting.</summary>
        public static void PlayDefensiveKiting()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            CastingSlot ghost = Attacks.Slot<SummonerSpellGhost>();
            Actor enemy = champion == null ? null : Flow.NearestEnemy();
            if (ghost != null && enemy != null && champion.IsInputEnabled() && !ghost.BaseCasteable.IsOnCooldown &&
                Vector3.Distance(enemy.transform.position, champion.transform.position) < 6f)
                Attacks.Cast(champion.transform.position, ghost);
            else
                PlayKiting();
        }

        /// <summary>Chasing, one frame: attack (the move click on it) the fleeing enemy, the camera held on the champion.</summary>
        public static void PlayChase()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            Actor enemy = Flow.NearestEnemy();
            if (champion == null || enemy == null || !champion.IsInputEnabled() || Time.frameCount % 9 != 0) return;
            Flow.WithCameraHeld(() => Flow.PointAndPress(enemy.transform.position, KeyAction.evtPlayerMoveClick));
        }
    }
}
