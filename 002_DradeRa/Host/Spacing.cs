// Part of the host example: the spacing microgames (AUTO_SPACING, SPACING_AIM, SPACING_MICROGAME, SPACING_TOP) and the
// combined drills (DODGE_/AIM_/AIM_DODGE_ LAST_HIT and TOWER_HIT), made as the game's prefab files make them, and their
// scripted players. The combined drills are the last-hit waves (Microgames2) with the dodge casters (AiMicrogame) or
// the aim dummies (Microgame) beside them, in the lane the training's arguments name.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Spacing
    {
        static readonly Lane[] Lanes = { Lane.Top, Lane.Mid, Lane.Bot };

        public static void DefinePrefabs()
        {
            // The dodge drills: the last-hit waves (under the player's lane tower in the tower drill).
            DefinePrefab("DodgeLastHitManager", () => Drill(typeof(DodgeLastHitManager), false));
            DefinePrefab("DodgeTowerHitManager", () => Drill(typeof(DodgeTowerHitManager), true));
            // The aim drills: the waves, and the dummy spawner whose area the manager moves to the lane (under the tower
            // in AIM_TOWER_HIT: the anchors by the lane's tier-1 towers).
            DefinePrefab("AimTowerHitManager", () =>
            {
                GameObject root = Drill(typeof(AimTowerHitManager), true);
                var manager = root.GetComponent<AimTowerHitManager>();
                var spawner = Node<DummySpawner>("DummySpawner", root.transform, typeof(RandomPositionCircularArea));
                Set(spawner.GetComponent<RandomPositionCircularArea>(), "_radiusRange", new RangeValues(2f, 6f));
                spawner.Dummy = Prefab("RoamingDummy");
                var minion = ScriptableObject.CreateInstance<ActorScriptableObject>();
                Set(minion, "_actorSO", new ActorSO { keyName = "Dummy", health = 100, speed = 300, isMelee = true });
                Set(spawner, "_defaultMinionActor", minion);
                Set(manager, "_spawner", spawner);
                Set(manager, "_spawnArea", spawner.gameObject);
                foreach (Lane lane in Lanes)
                {
                    Set(manager, lane.ToString(), Anchor(root, lane.ToString(), Position(RelevantLanePosition.Center, lane)));
                    foreach (MapSide side in new[] { MapSide.Blue, MapSide.Red })
                        Set(manager, side + lane.ToString(), Anchor(root, side + lane.ToString(),
                            Position(RelevantLanePosition.Tier1Turret, lane, side)));
                }
                return root;
            });
            // The aim-and-dodge drills: the waves and a caster spawner by each lane (each side's in the tower drill).
            DefinePrefab("AimDodgeLastHitManager", () =>
            {
                GameObject root = Drill(typeof(AimDodgeLastHitManager), false);
                foreach (Lane lane in Lanes)
                    Set(root.GetComponent<AimDodgeLastHitManager>(), "_championSpawner" + lane, Casters(root, lane, MapSide.None));
                return root;
            });
            DefinePrefab("AimDodgeTowerHitManager", () =>
            {
                GameObject root = Drill(typeof(AimDodgeTowerHitManager), true);
                // The lane walls of each side (missing art: blank obstacles).
                root.AddComponent<MobaMapObstaclesManagerTwoSided>();
                foreach (Lane lane in Lanes)
                    foreach (MapSide side in new[] { MapSide.Blue, MapSide.Red })
                        Set(root.GetComponent<AimDodgeTowerHitManager>(), "_championSpawner" + lane + side, Casters(root, lane, side));
                return root;
            });
            // AUTO_SPACING: the enemy spawner on the mid lane, and the two points beside the lane the enemy's AI evades to
            // and chases up to (the lane's tier-1 towers, where the walls close the arena).
            DefinePrefab("AutoSpacingMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AutoSpacingMicrogameManager));
                var manager = root.GetComponent<AutoSpacingMicrogameManager>();
                Set(manager, "_spawnerEnemy", Node<AutoSpacingMicrogameSpawner>("EnemySpawner", root.transform));
                Set(manager, "_distanceFromObstacleToCenter", 20f);
                Set(manager, "_leftSide", Anchor(root, "LeftSide", Position(RelevantLanePosition.Tier1Turret, Lane.Mid, MapSide.Blue)));
                Set(manager, "_rightSide", Anchor(root, "RightSide", Position(RelevantLanePosition.Tier1Turret, Lane.Mid, MapSide.Red)));
                return root;
            });
            // AUTO_SPACING's enemy is a ranged AI champion of the catalogue, Ezreal among them: its death ends with the
            // blank death clip's event, as the kiting enemies' do.
            Prefab("Ezreal").transform.Find("Actor").GetComponent<Animator>().runtimeAnimatorController = Kiting.Animations();
            // The aim drills give the enemy minions a spell shield (BuffsFactory's "SpellShield").
            DefinePrefab("SpellShield", () => Node<SpellShield>("SpellShield", null).gameObject);
            Prefab("SpellShield").GetComponent<Buff>().BuffKey = BuffKeysConst.SPELLSHIELD;
            AddBuff(Prefab("SpellShield").GetComponent<Buff>());
        }

        /// <summary>Adds a buff to the buffs factory's configuration (Resources/BuffsFactory).</summary>
        static void AddBuff(Buff buff)
        {
            var buffs = Resources.Load<BuffFactoryConfiguration>("BuffsFactory/BuffsFactoryConfiguration");
            Set(buffs, "_buffsPrefabs", ((Buff[])Get(buffs, "_buffsPrefabs")).Append(buff).ToArray());
        }

        /// <summary>A lane drill's manager: its wave controller and, with a tower, the towers manager that places it.</summary>
        static GameObject Drill(System.Type manager, bool tower)
        {
            GameObject root = ComponentPrefab(manager);
            Microgames2.Waves(root);
            if (tower) root.AddComponent<MobaMapTowersManager>().defenderFriendPrefab = Prefab("TowerDefenderBlue");
            return root;
        }

        /// <summary>A lane's relevant position from the map's data file (the prefabs are made before LanePathUtils can
        /// load it).</summary>
        internal static Vector3 Position(RelevantLanePosition name, Lane lane, MapSide side = MapSide.None)
        {
            _positions ??= (RelevantPositionsContainerSO)LoadScriptableObject(typeof(RelevantPositionsContainerSO),
                System.IO.File.ReadAllText(System.IO.Path.Combine(ResourcesFolder, "RelevantPositionsContainer.json")));
            return _positions.positionsList.First(p => p.name == name && p.lane == lane && p.mapSide == side).position;
        }

        static RelevantPositionsContainerSO _positions;

        internal static Transform Anchor(GameObject root, string name, Vector3 position)
        {
            Transform anchor = Node(name, root.transform).transform;
            anchor.position = position;
            return anchor;
        }

        /// <summary>A caster spawner by a lane's centre (by the side's tier-1 tower when a side is given), spawning in a
        /// ring around itself.</summary>
        static ChasingCastersSpawner Casters(GameObject root, Lane lane, MapSide side)
        {
            var spawner = Node<ChasingCastersSpawner>("Casters" + lane + side, root.transform, typeof(RandomPositionCircularArea));
            spawner.transform.position = side == MapSide.None ? Position(RelevantLanePosition.Center, lane)
                : Position(RelevantLanePosition.Tier1Turret, lane, side);
            Set(spawner.GetComponent<RandomPositionCircularArea>(), "_radiusRange", new RangeValues(9f, 13f));
            return spawner;
        }

        // ---------- scripted players ----------

        /// <summary>The spacing microgames, one frame: attack the enemy champion (the move click on it) every few frames.</summary>
        public static void PlaySpacing()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            Actor enemy = champion == null ? null : Flow.NearestEnemy();
            if (enemy != null && Time.frameCount % 9 == 0)
                Flow.PointAndPress(enemy.transform.position, KeyAction.evtPlayerMoveClick);
        }

        /// <summary>The dodge drills, one frame: dodge what is cast, last-hit the minions.</summary>
        public static void PlayDodgeLastHit()
        {
            AiMicrogame.PlayDodge();
            Microgames2.PlayLastHit();
        }

        /// <summary>The aim drills, one frame: shoot the Q at the nearest dummy, dodge what is cast, last-hit the minions.</summary>
        public static void PlayAimLastHit()
        {
            AiMicrogame.PlayDodge();
            Object dummy = Object.FindObjectsOfType<RoamingActorAI>().FirstOrDefault();
            if (dummy is RoamingActorAI ai && Time.frameCount % 7 == 0)
                Attacks.Cast(ai.transform.position, Attacks.Slot<EzrealQ>());
            Microgames2.PlayLastHit();
        }
    }
}
