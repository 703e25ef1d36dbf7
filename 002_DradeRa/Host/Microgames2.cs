// Part of the host example: the prefabs of more MOBA microgames (lane waves, towers), made as the game's prefab files make them.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Microgames2
    {
        public static void DefinePrefabs()
        {
            // The last-hit drill: its wave controller drives an ally and an enemy minion spawner down the lane.
            DefinePrefab("LastHitMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(LastHitMicrogameManager));
                Waves(root);
                return root;
            });
            // The tower drill: the last-hit waves under the player's own lane tower, which the towers manager places.
            DefinePrefab("TowerHitMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(TowerHitMicrogameManager));
                Waves(root);
                root.AddComponent<MobaMapTowersManager>().defenderFriendPrefab = Prefab("TowerDefenderBlue");
                return root;
            });
            // The lane tower (missing art: no model): its range circle and its aim line.
            DefinePrefab("TowerDefenderBlue", () =>
            {
                GameObject tower = new GameObject("TowerDefenderBlue");
                tower.SetActive(false);
                tower.tag = "Allies";
                Node("Actor", tower.transform, typeof(Animator));
                Node("Outline", tower.transform, typeof(Outline));
                tower.AddComponent<CapsuleCollider>();
                Node("Pathfinder", tower.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
                var data = ScriptableObject.CreateInstance<ActorDataSO>();
                data.ActorType = ActorType.Tower;
                data.Keyname = "TOWER";
                data.AttackData = Attacks.Attack(false);
                var controller = tower.AddComponent<TowerController>();
                Set(controller, "_actorDataSo", data);
                controller.attackArea = Node<MeshRenderer>("AttackArea", tower.transform);
                controller.line = Node<LineRenderer>("Line", tower.transform);
                tower.SetActive(true);
                return tower;
            });
            // The lane minions of each side (names without '_': the spawner splits minion names on it): soldiers,
            // mages and, every third wave, a siege minion, as the results screen lists them.
            foreach (string side in new[] { "Blue", "Red" })
            {
                string tag = side == "Blue" ? "Allies" : "Enemies";
                DefinePrefab("MeleeMinion" + side, () => Minion("MeleeMinion" + side, tag, new MinionSO
                    { keyName = "MINION.SOLDIER", health = 477, speed = 325, attackDamage = 12, attackRange = 110f, attackSpeed = 1.25f, isMelee = true, gold = 21, numberByWave = 3, waveFrequency = 1 }));
                DefinePrefab("CasterMinion" + side, () => Minion("CasterMinion" + side, tag, new MinionSO
                    { keyName = "MINION.MAGE", health = 296, speed = 325, attackDamage = 23, attackRange = 550f, attackSpeed = 0.667f, projectileSpeed = 650f, gold = 14, numberByWave = 3, waveFrequency = 1 }));
                DefinePrefab("SiegeMinion" + side, () => Minion("SiegeMinion" + side, tag, new MinionSO
                    { keyName = "MINION.SIEGE", health = 912, speed = 325, attackDamage = 40, attackRange = 300f, attackSpeed = 1f, projectileSpeed = 1200f, gold = 60, numberByWave = 1, waveFrequency = 3 }));
            }
            // The buffs the factory hands out by key (Resources/BuffsFactory): a minion's damage against champions, Ghost.
            DefinePrefab("MinionDamageBuff", () => Node<MinionDamageBuff>("MinionDamageBuff", null).gameObject);
            Prefab("MinionDamageBuff").GetComponent<Buff>().BuffKey = "MinionDamageBuff";
            var buffs = ScriptableObject.CreateInstance<BuffFactoryConfiguration>();
            Set(buffs, "_buffsPrefabs", new[] { Prefab("MinionDamageBuff").GetComponent<Buff>(), Prefab("Ghost").GetComponent<Buff>() });
            FrameLoop.RegisterResource("BuffsFactory/BuffsFactoryConfiguration", buffs);
            // A minion's aggro icon over its health bar (missing art).
            DefinePrefab("MinionAggro", () => Node("MinionAggro", null, typeof(AggroUIElement)));
        }

        internal static WaveController Waves(GameObject root)
        {
            var waves = root.AddComponent<WaveController>();
            waves.AllySpawner = Node<MinionSpawner>("AllySpawner", root.transform);
            waves.EnemySpawner = Node<MinionSpawner>("EnemySpawner", root.transform);
            waves.AllyMinionPrefabs = new[] { "Melee", "Caster", "Siege" }.Select(m => Prefab(m + "MinionBlue").GetComponent<MinionController>()).ToArray();
            waves.EnemyMinionPrefabs = new[] { "Melee", "Caster", "Siege" }.Select(m => Prefab(m + "MinionRed").GetComponent<MinionController>()).ToArray();
            return waves;
        }

        static GameObject Minion(string name, string tag, MinionSO stats)
        {
            GameObject minion = new GameObject(name);
            minion.SetActive(false);
            minion.tag = tag;
            Node("Actor", minion.transform, typeof(Animator));
            Node("Outline", minion.transform, typeof(Outline));
            minion.AddComponent<CapsuleCollider>();
            Kiting.Selection(minion);
            Node("Pathfinder", minion.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
            var data = ScriptableObject.CreateInstance<ActorDataSO>();
            data.ActorType = ActorType.Minion;
            data.Keyname = stats.keyName;
            data.AttackData = Attacks.Attack(stats.isMelee);
            var controller = minion.AddComponent<MinionController>();
            Set(controller, "_actorDataSo", data);
            var wave = ScriptableObject.CreateInstance<MinionScriptableObject>();
            Set(wave, "_minionSO", stats);
            Set(controller, "_minionData", wave);
            minion.SetActive(true);
            return minion;
        }

        /// <summary>Last hits: right-click (the move click attacks an enemy under the cursor) the nearest enemy minion.</summary>
        public static void PlayLastHit()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            if (champion == null || champion.GetState() == ActorStates.Dead) return;
            Actor minion = Flow.NearestEnemy();
            if (minion == null || Time.frameCount % 5 != 0) return;
            Flow.PointAndPress(minion.transform.position, KeyAction.evtPlayerMoveClick);
        }
    }
}
