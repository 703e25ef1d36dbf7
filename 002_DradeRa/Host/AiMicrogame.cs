// Part of the host example: the dodge microgame (SKILL_DODGE), whose opponents are the game's AI. Its manager's
// ChasingCastersSpawner spawns enemy champions with CastAndDieAI: each chases the player on the NavMesh until the
// player is in its skill shot's range, casts it at where the player will be, and dies.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class AiMicrogame
    {
        public static void DefinePrefabs()
        {
            // The manager prefab: the spawner, and the ring around the manager that it spawns the casters in.
            DefinePrefab("DodgeMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(DodgeMicrogameManager));
                Set(root.AddComponent<RandomPositionCircularArea>(), "_radiusRange", new RangeValues(9f, 13f));
                root.AddComponent<ChasingCastersSpawner>();
                return root;
            });
            // The summoner spells the training definitions name (here Flash, with its range ring for normal cast, and Ghost),
            // as SummonerSpellFactory loads them.
            DefinePrefab("SummonerSpellFlash", () =>
            {
                GameObject flash = Node("SummonerSpellFlash", null, typeof(SummonerSpellFlash));
                var data = ScriptableObject.CreateInstance<SummonerSpellFlashDataSO>();
                data.spellType = SpellType.Flash;
                data.castingData = ScriptableObject.CreateInstance<CastingDataSO>();
                Set(flash.GetComponent<SummonerSpellFlash>(), "_casteableData", data);
                Attacks.Indicators(flash, new string[0], "PreCastIndicatorRange");
                return flash;
            });
            var summoners = ScriptableObject.CreateInstance<SummonerSpellFactoryConfiguration>();
            Set(summoners, "_summonersPrefabs", new[] { Prefab("SummonerSpellFlash").GetComponent<BaseSummonerSpell>(), Prefab("SummonerSpellGhost").GetComponent<BaseSummonerSpell>() });
            FrameLoop.RegisterResource("BuffsFactory/SummonersFactoryConfiguration", summoners);
        }

        static CastAndDieAI _dodged;

        /// <summary>The scripted dodger, one frame: when a caster starts casting at the champion, a move click on a point
        /// aside (across the line from the caster), the camera held on the champion (its snap key) so the point is on the
        /// screen.</summary>
        public static void PlayDodge()
        {
            ChampionController player = MobaTrainingParent.GetChampionPlayer();
            CastAndDieAI caster = Object.FindObjectsOfType<CastAndDieAI>()
                .FirstOrDefault(ai => Get(ai, "_currentState") is SimpleState s && s.StateName != "Chasing");
            if (player == null || caster == null || caster == _dodged) return;
            _dodged = caster;
            Vector3 line = player.transform.position - caster.transform.position;
            line.y = 0f;
            Vector3 aside = Flow.Aside(line);
            Flow.WithCameraHeld(() => Flow.PointAndPress(player.transform.position + aside, KeyAction.evtPlayerMoveClick));
        }
    }
}
