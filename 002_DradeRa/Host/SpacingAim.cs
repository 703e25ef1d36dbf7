// Part of the host example: the spacing microgames SPACING_AIM and SPACING_TOP, made as the game's prefab files make
// them, and their scripted players. SPACING_AIM: an AI Ahri (SpacingAI) roams before the player on the mid lane and
// casts at the player while dummies roam behind it for the player's Q. SPACING_TOP: an AI champion from the operator's
// catalogue (SpacingTopAI) guards a dummy on the top lane that the player must keep attacking.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class SpacingAim
    {
        public static void DefinePrefabs()
        {
            // The AI Ahri (missing art: no model); her Q, the Orb of Deception, has no class in the game: she throws the
            // skill shot of Kiting's Nidalee.
            DefinePrefab("Ahri", () => Kiting.Champion("Ahri", "NidaleeQ"));
            FrameLoop.RegisterResource("Champions/Ahri", Prefab("Ahri"));

            // SPACING_AIM: the enemy spawner, whose area (the enemy's retreat points) follows the enemy; the limits of its
            // walk (the mid lane's tier-1 towers); the dummy spawner, whose area the manager centres behind the enemy.
            DefinePrefab("SpacingAimManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(SpacingAimManager));
                var manager = root.GetComponent<SpacingAimManager>();
                var area = Node<RandomPositionCircularArea>("EnemySpawner", root.transform);
                Set(area, "_radiusRange", new RangeValues(2f, 5f));
                Set(manager, "_spawnerEnemy", area.gameObject);
                Set(manager, "randomPositionAroundTargetCircular", area);
                Set(manager, "_enemyLimitsTransforms", new[] { MapSide.Blue, MapSide.Red }.Select(side =>
                    Spacing.Anchor(root, "Limit" + side, Spacing.Position(RelevantLanePosition.Tier1Turret, Lane.Mid, side))).ToArray());
                var dummies = Node<AimMicrogameSpawner>("DummySpawner", root.transform, typeof(RandomPositionCircularArea));
                Set(dummies.GetComponent<RandomPositionCircularArea>(), "_radiusRange", new RangeValues(2f, 6f));
                dummies.simpleDummyPrefab = Prefab("SpacingAimDummy");
                dummies.SetDefaultMinionActor(Dummy(100));
                Set(manager, "_dummySpawner", dummies);
                return root;
            });
            // The roaming dummy, with the health regeneration that the manager turns on while the player is far.
            DefinePrefab("SpacingAimDummy", () => Microgame.DummyPrefab("Dummy", dummy => dummy.AddComponent<HealthOverTimeModifier>()));

            // The dummy that SPACING_TOP's player attacks: selectable by the mouse ray.
            DefinePrefab("SpacingTopDummy", () => Microgame.DummyPrefab("Dummy", Kiting.Selection));
            // SPACING_TOP: the spawner (its area: the points the enemy retreats to) with the dummy it guards.
            DefinePrefab("SpacingTopMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(SpacingTopMicrogameManager));
                var spawner = Node<SpacingTopMicrogameSpawner>("EnemySpawner", root.transform, typeof(RandomPositionCircularArea));
                spawner.simpleDummy = Prefab("SpacingTopDummy");
                Set(spawner, "_defaultDummyActor", Dummy(700));
                Set(root.GetComponent<SpacingTopMicrogameManager>(), "_spawnerEnemy", spawner);
                Set(root.GetComponent<SpacingTopMicrogameManager>(), "_distanceFromObstacleToCenter", 20f);
                return root;
            });
        }

        static ActorScriptableObject Dummy(int health)
        {
            var dummy = ScriptableObject.CreateInstance<ActorScriptableObject>();
            Set(dummy, "_actorSO", new ActorSO { keyName = "Dummy", health = health, speed = 300, isMelee = true });
            return dummy;
        }

        // ---------- scripted players ----------

        static string _aiState;
        static float _dodgedAt;

        /// <summary>When the enemy's AI starts its cast, a move click on a point aside (across the line from the caster),
        /// the camera held on the champion; true when it dodged this frame or lately (the step aside takes its time).</summary>
        static bool Dodge(ChampionController champion)
        {
            SimpleFiniteStateMachine ai = Object.FindObjectsOfType<SimpleFiniteStateMachine>().FirstOrDefault(a => a is IAICaster);
            string last = _aiState;
            _aiState = ai == null ? null : (Get(ai, "_currentState") as SimpleState)?.StateName;
            if (_aiState != States.Cast || last == States.Cast) return Time.time - _dodgedAt < 0.6f;
            _dodgedAt = Time.time;
            Vector3 line = champion.transform.position - ai.transform.position;
            line.y = 0f;
            Vector3 aside = Flow.Aside(line);
            Flow.WithCameraHeld(() => Flow.PointAndPress(champion.transform.position + aside, KeyAction.evtPlayerMoveClick));
            return true;
        }

        /// <summary>SPACING_AIM, one frame: dodge the enemy's cast; the Q at the nearest live dummy in its range when it is
        /// ready.</summary>
        public static void PlaySpacingAim()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            if (champion == null || !champion.IsInputEnabled() || Dodge(champion)) return;
            CastingSlot q = champion.SpellCasterManager.castingSlots.FirstOrDefault(s => s?.BaseCasteable is EzrealQ);
            if (q == null || q.BaseCasteable.IsOnCooldown || Time.frameCount % 7 != 0) return;
            var ability = (BaseAbility)q.BaseCasteable;
            float range = ability.RangeHandler.GetRangeToHit();
            float speed = EasingUtil.EspaceLolToUni(((ProjectilePawnSO)ability.CasteableData.castingData.casteablePawnData).ProjectileProperties.projectileSpeedOutgoing);
            // The skill shot stops on its first hit: a dummy behind the enemy champion (within 1.5 of the line) is not shot at.
            Vector3 from = champion.transform.position, enemy = Object.FindObjectOfType<SpacingAI>()?.transform.position ?? from + Vector3.up * 100f;
            Actor dummy = Object.FindObjectsOfType<RoamingActorAI>().Select(d => d.GetComponent<Actor>())
                .Where(d => d.GetState() != ActorStates.Dead && Vector3.Distance(d.transform.position, from) < range &&
                            Vector3.Cross((d.transform.position - from).normalized, enemy - from).magnitude > 1.5f)
                .OrderBy(d => Vector3.Distance(d.transform.position, from)).FirstOrDefault();
            if (dummy == null) return;
            // Aimed where the dummy will be when the projectile gets there.
            float time = ability.GetCastTime() + Vector3.Distance(dummy.transform.position, from) / speed;
            Attacks.Cast(dummy.transform.position + dummy.Pathfinder.CurrentAgent.velocity * time, q);
        }

        /// <summary>SPACING_TOP, one frame: dodge the enemy's cast; else attack (the move click on it) the dummy every few
        /// frames, the camera held on the champion.</summary>
        public static void PlaySpacingTop()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            var spawner = Object.FindObjectOfType<SpacingTopMicrogameSpawner>();
            if (champion == null || spawner == null || !champion.IsInputEnabled() || Dodge(champion) || Time.frameCount % 9 != 0) return;
            Flow.WithCameraHeld(() => Flow.PointAndPress(spawner.GetDummy().transform.position, KeyAction.evtPlayerMoveClick));
        }
    }
}
