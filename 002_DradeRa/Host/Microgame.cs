// Part of the host example: the prefabs of the MOBA microgames, made as the game's prefab files make them.
using UnityEngine;
using UnityEngine.AI;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Microgame
    {
        public static void DefinePrefabs()
        {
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
            // The champion the player plays: its abilities are prefabs, each with its data (missing art: no model).
            DefinePrefab("EzrealQ", () =>
            {
                GameObject q = Node("EzrealQ", null, typeof(CasteablePawnSpawner), typeof(EzrealQ));
                var data = ScriptableObject.CreateInstance<AbilityDataSO>();
                data.abilityType = AbilityType.AbilityQ;
                data.cooldownAimMicrogame = 0.5f;
                data.castingData = ScriptableObject.CreateInstance<CastingDataSO>();
                Set(q.GetComponent<EzrealQ>(), "_casteableData", data);
                return q;
            });
            DefinePrefab("Ezreal", () =>
            {
                var data = ScriptableObject.CreateInstance<ChampionDataSO>();
                data.Keyname = "Ezreal";
                data.AimAbilities = AbilityType.AbilityQ;
                data.AbilitySlots[0] = new AbilitySlot { baseCasteablePrefab = Prefab("EzrealQ").GetComponent<EzrealQ>() };
                GameObject champion = new GameObject("Ezreal");
                champion.SetActive(false);
                Node("Actor", champion.transform);
                champion.AddComponent<CapsuleCollider>();
                Node("Pathfinder", champion.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
                Set(champion.AddComponent<ChampionController>(), "_actorDataSo", data);
                champion.AddComponent<SpellCasterManager>();
                champion.SetActive(true);
                return champion;
            });
            // ChampionManager.LoadChampion loads a champion's prefab from Resources/Champions.
            FrameLoop.RegisterResource("Champions/Ezreal", Prefab("Ezreal"));
            DefinePrefab("RoamingDummy", () =>
            {
                GameObject dummy = new GameObject("RoamingDummy");
                dummy.SetActive(false);
                dummy.AddComponent<CapsuleCollider>();
                Node("Pathfinder", dummy.transform, typeof(NavMeshAgent), typeof(ActorPathfinder));
                dummy.AddComponent<Actor>();
                dummy.SetActive(true);
                return dummy;
            });
        }
    }
}
