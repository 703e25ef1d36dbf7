// Part of the host example: the peeling microgame (PEELING_MICROGAME), its prefabs as the game's prefab files make them,
// and its scripted player. The player's champion shields an AI ally that wanders the bot lane while casters chase it.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Peeling
    {
        public static void DefinePrefabs()
        {
            // The support champion the peeling drill gives the player (its definition forces it; missing art: no model):
            // its E is a shield cast on an ally (or itself), a spell shield buff that its effect applies.
            DefinePrefab("JannaE", () =>
            {
                GameObject e = Node("JannaE", null, typeof(AbilityTargeted));
                var data = ScriptableObject.CreateInstance<AbilityDataSO>();
                data.abilityType = AbilityType.AbilityE;
                data.coolDown = 3f;
                var casting = ScriptableObject.CreateInstance<TargetedCastingDataSO>();
                casting.targetingRange = 800f;
                data.targetingData = new TargetingData(TargetRelativeToTeam.Ally, ActorType.Champion);
                data.castingData = casting;
                Set(e.GetComponent<AbilityTargeted>(), "_casteableData", data);
                var shield = Node<SpellShield>("Shield", e.transform);
                shield.BuffKey = BuffKeysConst.SPELLSHIELD;
                Set(e.AddComponent<BuffEffect>(), "_buff", shield);
                Attacks.Indicators(e, new string[0], "PreCastIndicatorRange");
                return e;
            });
            DefinePrefab("Janna", () =>
            {
                GameObject janna = Kiting.Champion("Janna", null);
                var data = (ChampionDataSO)Get(janna.GetComponent<ChampionController>(), "_actorDataSo");
                data.AbilitySlots[2] = new AbilitySlot { baseCasteablePrefab = Prefab("JannaE").GetComponent<BaseCasteable>() };
                return janna;
            });
            FrameLoop.RegisterResource("Champions/Janna", Prefab("Janna"));
            // Ezreal, as the ally the shield is cast on, is picked by the mouse ray as the other champions are.
            Kiting.Selection(Prefab("Ezreal"));
            // The manager: the ally's spawn point on the bot lane, the marker its wandering leaves (missing art), and the
            // casters' spawner with its spawn points around the lane's bend, used when away from the ally and the player.
            DefinePrefab("PeelingMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(PeelingMicrogameManager));
                var manager = root.GetComponent<PeelingMicrogameManager>();
                GameObject ally = Node("AllySpawnPoint", root.transform);
                ally.transform.position = new Vector3(81.15f, 0f, -89.1f);
                Set(manager, "allySpawnPoint", ally.transform);
                Set(manager, "markerPrefab", Node("WanderMarker", null));
                root.AddComponent<ChasingCastersSpawner>();
                var positions = root.AddComponent<SpawnPositionsAwayFromTargets>();
                GameObject points = Node("SpawnPoints", root.transform);
                Set(positions, "_positions", new[] { new Vector3(55f, 0f, -97f), new Vector3(97f, 0f, -55f), new Vector3(62f, 0f, -70f), new Vector3(70f, 0f, -62f) }
                    .Select(p => { var t = Node("SpawnPoint", points.transform).transform; t.position = p; return t; }).ToArray());
                return root;
            });
        }

        static int _frames;

        /// <summary>PEELING_MICROGAME, one frame: the peeler keeps by the ally (a move click beside it) and casts the shield
        /// (E) on it whenever it is ready, the camera held on the champion (its snap key) so the ally is on the screen.</summary>
        public static void PlayPeeling()
        {
            ChampionController player = MobaTrainingParent.GetChampionPlayer();
            if (player == null || ++_frames % 5 != 0) return;
            ChampionController ally = Object.FindObjectsOfType<ChampionController>().FirstOrDefault(c => c.CompareTag("Allies"));
            CastingSlot slot = player.SpellCasterManager.castingSlots.FirstOrDefault(s => s?.BaseCasteable is AbilityTargeted);
            if (ally == null || slot == null) return;
            Flow.WithCameraHeld(() =>
            {
                if (Vector3.Distance(player.transform.position, ally.transform.position) > 6f)
                    Flow.PointAndPress(ally.transform.position + Vector3.back * 2f, KeyAction.evtPlayerMoveClick);
                else if (!slot.BaseCasteable.IsOnCooldown)
                    Attacks.Cast(ally.transform.position, slot);
            });
        }
    }
}
