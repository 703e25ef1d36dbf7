// Part of the host example: the laning microgame (LAINING_MICROGAME) on the MicrogameScene, made as the game's prefab
// files make it: the player against an AI Caitlyn and the minion waves of a lane. Caitlyn plays the "ComplexTraderBT"
// tree that BTAssembler loads, built here from the game's behaviour-tree tasks; and the scripted player.
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Laning
    {
        public static void DefinePrefabs()
        {
            // The AI Caitlyn (missing art: no model) and her Q, a long skill shot along the aimed direction. No file of the
            // repository gives her abilities' data: this is the plainest one (Q only), in the way of Nidalee's (Kiting.cs).
            DefinePrefab("CaitlynQ", () => Kiting.SkillShot("CaitlynQ", 7f, 1300f, 2200f, 90f, 60f));
            DefinePrefab("Caitlyn", () => Kiting.Champion("Caitlyn", "CaitlynQ"));
            FrameLoop.RegisterResource("Champions/Caitlyn", Prefab("Caitlyn"));
            FrameLoop.RegisterResource("ComplexTraderBT", ComplexTraderBT());

            // The manager: the lane's wave controller, the two champions' spawn points (the manager places them on the
            // lane), the enemy AI list (Caitlyn, its default pick) and the lane zone the player is kept in: an oriented
            // box by the ally wave (OrientedBoxProvider) and its shader (missing art: a blank renderer).
            DefinePrefab("LainingPhaseMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(LainingPhaseMicrogameManager));
                var manager = root.GetComponent<LainingPhaseMicrogameManager>();
                Microgames2.Waves(root);
                Set(manager, "_enemyAILaningSpawn", Node("EnemyAISpawn", root.transform).transform);
                Set(manager, "_playerSpawnPos", Node("PlayerSpawn", root.transform).transform);
                var champions = ScriptableObject.CreateInstance<EnemyAIChampionsSO>();
                ((List<AIChampion>)Get(champions, "championList")).Add(new AIChampion { championName = "Caitlyn" });
                Set(manager, "EnemyAIChampionList", champions);
                GameObject zone = Node("LaneZone", root.transform, typeof(MeshRenderer), typeof(ZoneShaderController), typeof(OrientedBoxProvider), typeof(LaneZone));
                Set(zone.GetComponent<LaneZone>(), "orientedBox", zone.GetComponent<OrientedBoxProvider>());
                Set(zone.GetComponent<LaneZone>(), "shaderController", zone.GetComponent<ZoneShaderController>());
                Set(manager, "zone", zone.GetComponent<LaneZone>());
                return root;
            });
        }

        static T Var<T>(string name) where T : SharedVariable, new() => new T { Name = name };

        /// <summary>The trader's tree, restarted each time it ends: it reads itself and the player, the longest-range
        /// ability that is ready, then a utility selector picks between poking the player with that ability (PokeUWrapper:
        /// when the player is within its range) and stepping aside across its lane (a fixed low utility).</summary>
        static ExternalBehaviorTree ComplexTraderBT()
        {
            var self = Var<SharedChampionController>("ThisChampionController");
            var enemy = Var<SharedChampionController>("EnemyChampionController");
            var ready = Var<SharedAbilityType>("AbilityTypeOutOfCooldown");
            var range = Var<SharedFloat>("ReadyAbilityRange");
            var aim = Var<SharedCasterAimHandler>("AimHandler");
            var ability = Var<SharedBaseAbility>("AbilityToCast");
            var position = Var<SharedVector3>("PositionToGoTo");
            var abilities = Var<SharedAbilityTypeList>("AbilityTypesToConsider");
            var poke = new PokeUWrapper { ReadyAbilityRange = range, MinusOffset = 0f, ThisChampionController = self, EnemyChampionController = enemy };
            poke.children.Add(new GetAimHandlerAndAbility
            {
                Controller = self, SelectedAbility = ready, RandomRangePercentage = 100f,
                SkillshotOffsetArea = Var<SharedFloatLogaritmic>("SkillShotOffsetArea"), TargetChampionController = enemy, AimHandler = aim, AbilityToCast = ability,
            });
            poke.children.Add(new InAimHandlerRange { AimHandler = aim });
            poke.children.Add(new CastAbility { SelfController = self, AimHandler = aim, Ability = ability });
            var strafe = new UtilityWrapper { utilityValue = 0.3f };
            strafe.children.Add(new CooldownGate { cooldown = 1f });
            strafe.children.Add(new GetPerpendicularLanePosition { ChampionController = self, Lane = Var<SharedLane>("Lane"), MinDistance = 0.5f, MaxDistance = 1.5f, positionToGoTo = position });
            strafe.children.Add(new GoToPosition { ThisChampionController = self, MovementSpeed = Var<SharedIntLogaritmic>("MovementSpeed"), positionToGoTo = position });
            // The ready ability, or none (an empty branch that succeeds) when all are on cooldown.
            var readyOrNone = new UtilitySelector();
            var check = new UtilityWrapper { utilityValue = 1f };
            check.children.Add(new AbilityNotOnCooldown { ChampionController = self, AbilityTypesToConsider = abilities, AbilityTypeOutOfCooldown = ready, ReadyAbilityRange = range });
            readyOrNone.children.Add(check);
            readyOrNone.children.Add(new UtilityWrapper());
            var choice = new DebugUtilitySelector { runningChildIndex = Var<SharedInt>("RunningChildIndex"), runningChildName = Var<SharedString>("RunningChildName") };
            choice.children.Add(poke);
            choice.children.Add(strafe);
            var root = new UtilityWrapper();
            root.children.Add(new GetSelfData { SelfController = self, SelfSpellcasterManager = Var<SharedSpellCasterManager>("ThisSpellCasterManager") });
            root.children.Add(new GetPlayerInfo { PlayerTransform = Var<SharedTransform>("EnemyTransform"), PlayerController = enemy });
            root.children.Add(readyOrNone);
            root.children.Add(choice);
            var tree = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
            tree.name = "ComplexTraderBT";
            tree.RootTask = root;
            tree.RestartWhenComplete = true;
            return tree;
        }

        static int _frames;
        static bool _regenOn;

        /// <summary>LAINING_MICROGAME, one frame: once the drill runs, its health regeneration turned on (its H key); then the
        /// W (its mark) or else the Q (which sets the mark off) at the enemy champion when one is ready and the champion is in
        /// its reach, else the E (a blink and its homing missile) toward the nearest enemy minion when it is ready, else a move
        /// click on (an attack of) that minion, the camera held on the champion (its snap key) so the points are on the screen.</summary>
        public static void PlayLaning()
        {
            ChampionController player = MobaTrainingParent.GetChampionPlayer();
            if (player == null || player.GetState() == ActorStates.Dead || !player.IsInputEnabled() || ++_frames % 5 != 0) return;
            if (!_regenOn && Object.FindObjectOfType<LainingPhaseMicrogameManager>() is LainingPhaseMicrogameManager manager && (TrainingParent.TrainingState)Get(manager, "cvv") == TrainingParent.TrainingState.Training)
            {
                Flow.Press(KeyCode.H);
                _regenOn = true;
            }
            ChampionController enemy = Object.FindObjectsOfType<ChampionController>().FirstOrDefault(c => c.CompareTag("Enemies") && c.GetState() != ActorStates.Dead);
            MinionController minion = Object.FindObjectsOfType<MinionController>().Where(m => m.CompareTag("Enemies") && m.GetState() != ActorStates.Dead)
                .OrderBy(m => Vector3.Distance(m.transform.position, player.transform.position)).FirstOrDefault();
            CastingSlot q = player.SpellCasterManager.castingSlots.FirstOrDefault(s => s?.BaseCasteable is EzrealQ), w = player.SpellCasterManager.castingSlots[1];
            CastingSlot shot = w?.BaseCasteable != null && !w.BaseCasteable.IsOnCooldown ? w : q;
            Flow.WithCameraHeld(() =>
            {
                if (enemy != null && shot != null && !shot.BaseCasteable.IsOnCooldown &&
                    Vector3.Distance(enemy.transform.position, player.transform.position) < ((BaseAbility)shot.BaseCasteable).RangeHandler.GetRangeToHit())
                    Attacks.Cast(enemy.transform.position, shot);
                else if (minion != null && player.SpellCasterManager.castingSlots[2] is CastingSlot e && e.BaseCasteable != null && !e.BaseCasteable.IsOnCooldown)
                    Attacks.Cast(minion.transform.position, e);
                else if (minion != null)
                    Flow.PointAndPress(minion.transform.position, KeyAction.evtPlayerMoveClick);
            });
        }
    }
}
