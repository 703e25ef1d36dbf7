// Part of the host example: what the MOBA drills' actors attack and cast with, made as the game's prefab files make them
// (missing art: blank placeholders): the auto-attack prefabs (a ranged projectile that flies to its target, a melee
// swing), the normal-cast indicators, Ezreal's W and E, Fiora's Q and W, the Ghost summoner spell and its buff; the
// settings' quick-cast visit; and what a run prints of the attacks and casts it sees.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Attacks
    {
        public static void DefinePrefabs()
        {
            // A ranged auto-attack: a projectile that flies to its target and hits it there (RangedAttack hands it the
            // attacker's projectileSpeed and target; the attack's effect is the attacker's own attack).
            DefinePrefab("RangedAttack", () =>
            {
                GameObject attack = new GameObject("RangedAttack");
                attack.SetActive(false);
                attack.AddComponent<Projectile>();
                attack.AddComponent<ProjectileMovementDispatcher>();
                attack.AddComponent<TargetedProjectileMovementController>();
                attack.AddComponent<ProjectileDestroyOnReachedDestination>();
                Set(attack.AddComponent<RangedAttack>(), "projectilePawn", Pawn(null, 0f, 0f, 0f));
                attack.SetActive(true);
                return attack;
            });
            // A melee auto-attack: the swing, which hits at once.
            DefinePrefab("MeleeAttack", () => Node("MeleeAttack", null, typeof(MeleeAttack)));

            // The normal-cast indicators (missing art: blank renderers): the aimed strip, turned to the mouse, and the range ring.
            DefinePrefab("PreCastIndicatorVector", () =>
            {
                GameObject indicator = Node("PreCastIndicatorVector", null, typeof(PreCastIndicatorVector));
                Node("Sprite", indicator.transform, typeof(SpriteRenderer));
                return indicator;
            });
            DefinePrefab("PreCastIndicatorRange", () =>
            {
                GameObject indicator = Node("PreCastIndicatorRange", null, typeof(PreCastIndicatorRange));
                Node("Mesh", indicator.transform, typeof(MeshRenderer));
                return indicator;
            });

            // Ezreal's W, Essence Flux: a skill shot (his Q's values: no file gives its own) whose hit marks the target
            // with the EssenceFlux buff; his next hit on the marked target sets it off (its damage: the Q's).
            DefinePrefab("EzrealW", () =>
            {
                GameObject w = SkillShot("EzrealW", AbilityType.AbilityW, 1f, 1200f, 2000f, 120f);
                ((AbilityDataSO)Get(w.GetComponent<AbilitySkillshot>(), "_casteableData")).cooldownAimMicrogame = 0.5f;
                var mark = Node<EssenceFlux>("EssenceFlux", w.transform, typeof(DamageEffect));
                mark.BuffKey = "EssenceFlux";
                Set(mark.GetComponent<DamageEffect>(), "_damage", 100f);
                Set(w.AddComponent<BuffEffect>(), "_buff", mark);
                return w;
            });
            // Ezreal's E, Arcane Shift: blinks toward the cursor (EzrealEDataSO's 475) and fires a homing missile at the
            // nearest target within 750, a marked one first (the missile's speed and damage: the Q's).
            DefinePrefab("EzrealE", () =>
            {
                GameObject e = Node("EzrealE", null, typeof(EzrealE), typeof(DamageEffect));
                var data = ScriptableObject.CreateInstance<EzrealEDataSO>();
                data.abilityType = AbilityType.AbilityE;
                data.coolDown = 1f;
                data.castingData = ScriptableObject.CreateInstance<CastingDataSO>();
                data.castingData.casteablePawnData = Pawn(Prefab("EzrealEMissile"), 0f, 2000f, 0f);
                Set(e.GetComponent<EzrealE>(), "_casteableData", data);
                Set(e.GetComponent<DamageEffect>(), "_damage", 100f);
                Indicators(e, new string[0], "PreCastIndicatorRange");
                return e;
            });
            DefinePrefab("EzrealEMissile", () =>
            {
                GameObject missile = new GameObject("EzrealEMissile");
                missile.SetActive(false);
                missile.AddComponent<Projectile>();
                missile.AddComponent<ProjectileMovementDispatcher>();
                missile.AddComponent<TargetedProjectileMovementController>();
                missile.AddComponent<ProjectileDestroyOnReachedDestination>();
                missile.SetActive(true);
                return missile;
            });

            // Fiora's Q, Lunge: a dash (AbilityDashDataSO's 50-400 at 1100) that stabs the best target within 420 for 90
            // (FioraQDataSO); her W, Riposte: a parry while it is cast (its window: the cast time), then a thrust, a skill
            // shot. No file gives the cooldowns, the window or the thrust: 1 s, 1 s and Nidalee's spear (Kiting.cs).
            DefinePrefab("FioraQ", () =>
            {
                GameObject q = Node("FioraQ", null, typeof(FioraQ));
                var data = ScriptableObject.CreateInstance<FioraQDataSO>();
                data.abilityType = AbilityType.AbilityQ;
                data.coolDown = 1f;
                data.castingData = ScriptableObject.CreateInstance<CastingDataSO>();
                data.stabVFX = new GameObject("StabVFX");
                Set(q.GetComponent<FioraQ>(), "_casteableData", data);
                return q;
            });
            DefinePrefab("FioraW", () =>
            {
                GameObject w = Kiting.SkillShot("FioraW", 1f, 1500f, 1300f, 80f, 50f, typeof(FioraW));
                var data = (AbilityDataSO)Get(w.GetComponent<FioraW>(), "_casteableData");
                data.abilityType = AbilityType.AbilityW;
                data.castingData.castTime = 1f;
                return w;
            });

            // Ghost: the summoner spell (its cooldown: the level's ghostCooldown) puts the "Ghost" buff on the champion,
            // +13 % movement speed with its trail. No file gives the buff's duration: 10 s.
            DefinePrefab("SummonerSpellGhost", () =>
            {
                GameObject ghost = Node("SummonerSpellGhost", null, typeof(SummonerSpellGhost));
                var data = ScriptableObject.CreateInstance<SpellDataSO>();
                data.spellType = SpellType.Ghost;
                data.castingData = ScriptableObject.CreateInstance<CastingDataSO>();
                Set(ghost.GetComponent<SummonerSpellGhost>(), "_casteableData", data);
                return ghost;
            });
            DefinePrefab("Ghost", () =>
            {
                var ghost = Node<Ghost>("Ghost", null);
                ghost.BuffKey = "Ghost";
                Set(ghost, "buffDuration", 10f);
                return ghost.gameObject;
            });

            Flow.Visits["smartcast"] = VisitSmartCast;
            FrameLoop.EngineUpdate += _ => Watch();
        }

        /// <summary>An actor's auto-attack: the swing for a melee actor, else the projectile.</summary>
        internal static ActorAttackData Attack(bool melee) => new ActorAttackData { AttackPrefab = Prefab(melee ? "MeleeAttack" : "RangedAttack") };

        /// <summary>A projectile pawn: its prefab, range, speed and width (in game units).</summary>
        internal static ProjectilePawnSO Pawn(GameObject prefab, float range, float speed, float width)
        {
            var pawn = ScriptableObject.CreateInstance<ProjectilePawnSO>();
            pawn.PawnTargetType = PawnTargetEnum.Direction;
            pawn.PawnPrefab = prefab;
            pawn.ProjectileProperties = new ProjectileProperties();
            Set(pawn.ProjectileProperties, "_range", range);
            Set(pawn.ProjectileProperties, "_projectileSpeedOutgoing", speed);
            Set(pawn.ProjectileProperties, "_projectileWidth", width);
            return pawn;
        }

        /// <summary>A skill shot along the aimed direction (the game's AbilitySkillshot or a subclass), its projectile the one
        /// that stops on its first hit, with the aimed strip and range ring of normal cast.</summary>
        internal static GameObject SkillShot(string name, AbilityType slot, float coolDown, float range, float speed, float width, Type ability = null)
        {
            GameObject shot = Node(name, null, typeof(DirectionalCasteablePawnSpawner), ability ?? typeof(AbilitySkillshot));
            var data = ScriptableObject.CreateInstance<AbilityDataSO>();
            data.abilityType = slot;
            data.coolDown = coolDown;
            data.castingData = ScriptableObject.CreateInstance<CastingDataSO>();
            data.castingData.casteablePawnData = Pawn(Prefab("EzrealQProjectile"), range, speed, width);
            Set(shot.GetComponent<BaseCasteable>(), "_casteableData", data);
            Indicators(shot, new[] { "PreCastIndicatorVector" }, "PreCastIndicatorRange");
            return shot;
        }

        /// <summary>The normal-cast indicators of an ability (PreCasteableIndicatorManager): those aimed at the mouse between
        /// the key and the click (sized each frame) and the static ones (its range).</summary>
        internal static void Indicators(GameObject ability, string[] aimed, params string[] statics)
        {
            var manager = ability.AddComponent<PreCasteableIndicatorManager>();
            Set(manager, "_preCastIndicatorsPrefabs", aimed.Select(Prefab).ToArray());
            Set(manager, "_preCastStaticIndicatorsPrefabs", statics.Select(Prefab).ToArray());
        }

        // ---------- the scripted player's casts ----------

        /// <summary>Casts an ability as a player does, the cursor on a point: the slot's key; in the default (normal) cast
        /// mode the key shows the ability's indicators and the select click casts it; in quick cast (the settings' toggle)
        /// the key casts at once.</summary>
        internal static void Cast(Vector3 world, CastingSlot slot)
        {
            BaseCasteable ability = slot.BaseCasteable;
            string name = Name(ability);
            bool quick = InputManager.GetSmartCast(slot.keyAction);
            int casts = 0;
            Delegates.VoidVoidDelegate cast = () => casts++;
            ability.OnAbilityCastEvent += cast;
            Flow.PointAndPress(world, slot.keyAction);
            PlayerSpellCasterInputController input = ability.SpellCaster.InputController;
            if (!quick && input.CurrentlyIndicatingCasteable == ability)
            {
                Say("indicate " + name, $"normal cast: {Key(slot.keyAction)} pressed, {name} not cast (casts {casts}), its indicators shown: " +
                    string.Join(", ", ability.GetComponentsInChildren<PreCastIndicatorBase>().Where(i => (bool)Get(i, "_indicating")).Select(i => i.GetType().Name)));
                Flow.Press(InputManager.GetKeyCastByAction(KeyAction.evtPlayerSelectClick).firstKeyBind.mainKey);
                Player.Until(() => casts > 0 || ability.IsOnCooldown, 1f);
                Say("click " + name, $"normal cast: select click ({Key(KeyAction.evtPlayerSelectClick)}), {name} cast (casts {casts}, on cooldown {ability.IsOnCooldown}), " +
                    $"indicators hidden {input.CurrentlyIndicatingCasteable == null}");
            }
            else if (quick)
                Say("quick " + name, $"quick cast: {Key(slot.keyAction)} pressed, {name} cast at once (casts {casts}, on cooldown {ability.IsOnCooldown}), " +
                    $"no indicator {input.CurrentlyIndicatingCasteable == null}");
            ability.OnAbilityCastEvent -= cast;
        }

        /// <summary>An ability's prefab name (EzrealW, SummonerSpellGhost...).</summary>
        static string Name(BaseCasteable ability) => ability.name.Replace("(Clone)", "");

        static string Key(KeyAction action) => InputManager.GetKeyCastByAction(action).firstKeyBind.mainKey.ToString();

        /// <summary>The champion player's casting slot whose ability is of the given type (null when it has none).</summary>
        internal static CastingSlot Slot<T>() where T : BaseCasteable =>
            MobaTrainingParent.GetChampionPlayer()?.SpellCasterManager.castingSlots.FirstOrDefault(s => s?.BaseCasteable is T);

        // ---------- the settings' quick cast ----------

        /// <summary>The settings' controls: the Q key's quick-cast toggle turned on (KeyBindChanger hands it to the key
        /// map) and saved; the next training's Q casts on its key.</summary>
        static bool VisitSmartCast()
        {
            Flow.Click(Flow.Child(MainManager.instance.footer.gameObject, "SettingsButton"));
            Player.Frame();
            if (!(PopupsManager.instance.currentPopup is SettingsPopUp settings)) return Flow.Fail("no settings popup");
            Flow.Click(Flow.Child(settings.gameObject, "ControlsTab"));
            var q = Flow.Child(settings.gameObject, $"{KeyAction.evtCastSpell1}_0").GetComponent<KeyItemController>();
            Console.WriteLine($"[host] settings: Q quick cast {q.smartCastToggle.isOn} (key map: {InputManager.GetSmartCast(KeyAction.evtCastSpell1)})");
            Flow.Click(q.smartCastToggle.gameObject);
            Console.WriteLine($"[host] settings: Q quick cast {q.smartCastToggle.isOn} (key map: {InputManager.GetSmartCast(KeyAction.evtCastSpell1)})");
            Flow.Click(Flow.Child(settings.gameObject, "SaveButton"));
            Player.Wait(1f);
            Console.WriteLine($"[host] settings saved: Q quick cast {PlayerDB.userData.settings.keyMapping[(int)KeyAction.evtCastSpell1].smartCast}");
            return PopupsManager.instance.currentPopup == null || Flow.Fail("the settings stayed open");
        }

        // ---------- what a run prints ----------

        static readonly HashSet<object> Watched = new HashSet<object>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<string> Said = new HashSet<string>();

        static void Say(string key, string line)
        {
            if (Said.Add(key)) Console.WriteLine("[host] " + line);
        }

        /// <summary>Each frame of a MOBA training: the first auto-attack of each kind of attacker (a projectile's launch and
        /// hit, a swing), the player's Q projectiles (where one stops), the AI champions' kits and casts, the marks and the
        /// Ghost buff.</summary>
        static void Watch()
        {
            ChampionController player = MobaTrainingParent.GetChampionPlayer();
            if (player == null) return;
            foreach (Actor actor in Object.FindObjectsOfType<Actor>())
                if (Watched.Add(actor)) WatchActor(actor);
            foreach (Projectile projectile in Object.FindObjectsOfType<Projectile>())
                if (projectile.BaseCasteable is EzrealQ && projectile.CasteablePawnData.owner == player && Watched.Add(projectile)) WatchQ(projectile);
            foreach (EssenceFlux mark in Object.FindObjectsOfType<EssenceFlux>())
                if (mark.Owner != null && Watched.Add(mark))
                {
                    Say("mark", $"Ezreal's W hit {mark.Owner.ActorDataSo.Keyname}: the EssenceFlux mark is on it");
                    mark.OnBuffExpired += () => Say("detonate", $"EssenceFlux on {mark.Owner.ActorDataSo.Keyname} set off by {mark.SourceActor?.ActorDataSo.Keyname}'s hit");
                }
            foreach (Ghost ghost in Object.FindObjectsOfType<Ghost>())
                if (ghost.Owner != null && Watched.Add(ghost))
                    Say("ghost", $"Ghost cast: the Ghost buff on {ghost.Owner.ActorDataSo.Keyname} for {ghost.TimerDuration} s, movement speed {ghost.Owner.GetBaseSpeed()} -> {ghost.Owner.GetSpeed()}, " +
                                 $"its trail playing {(bool)Get(ghost.Owner.GetComponent<GhostTrail>(), "_playEffect")}, the spell's cooldown {Slot<SummonerSpellGhost>()?.BaseCasteable.CasteableData.coolDown} s");
        }

        static void WatchActor(Actor actor)
        {
            string who = actor.ActorDataSo.Keyname;
            actor.OnAttackSpawned += attack =>
            {
                if (attack is MeleeAttack)
                    Say("melee " + who, $"auto-attack: {who}'s MeleeAttack swing hit {actor.GetAttackTarget()?.ActorDataSo.Keyname} at once (frame {Time.frameCount})");
                else if (attack is RangedAttack ranged && ranged.TryGetComponent(out Projectile projectile))
                {
                    int launched = Time.frameCount;
                    float distance = Vector3.Distance(ranged.transform.position, ranged.Target.GetBodyTransform().position);
                    projectile.OnPawnHitActorEvent += hit => Say("ranged " + who, $"auto-attack: {who}'s RangedAttack projectile launched at frame {launched} " +
                        $"toward {hit.ActorDataSo.Keyname} {distance:0.0} away at {ranged.ProjectileSpeed}, hit it at frame {Time.frameCount} ({Time.frameCount - launched} frames later)");
                }
            };
            if (!(actor is ChampionController champion)) return;
            IEnumerable<BaseCasteable> kit = champion.SpellCasterManager.castingSlots.Where(s => s?.BaseCasteable != null).Select(s => s.BaseCasteable);
            if (actor.CompareTag("Player"))
            {
                foreach (BaseCasteable ability in kit)
                    ability.OnAbilityActorHitEvent += hit => Say("hit " + Name(ability), $"{who}'s {Name(ability)} hit {hit.ActorDataSo.Keyname}");
                return;
            }
            Say("kit " + who, $"{who} ({actor.tag}) spawned with its kit: {string.Join(", ", kit.Select(Name))}" +
                              (actor.GetComponent<FioraWTrail>() ? ", FioraWTrail on it" : ""));
            foreach (BaseCasteable ability in kit)
                ability.OnAbilityCastEvent += () => Say("cast " + who + Name(ability), $"{who} ({actor.tag}) cast its {Name(ability)} at frame {Time.frameCount}");
        }

        static void WatchQ(Projectile projectile)
        {
            Vector3 start = projectile.transform.position;
            var hits = new List<string>();
            projectile.OnPawnHitActorEvent += hit => hits.Add(hit.ActorDataSo.Keyname);
            projectile.OnProjectileDestroyedEvent += () =>
            {
                if (hits.Count > 0)
                    Say("q stop", $"skill shot: Ezreal's Q hit {hits[0]} and stopped there ({hits.Count} hit, maxHitsToDestroy {projectile.ProjectilePawnSo.maxHitsToDestroy}): " +
                                  $"it travelled {Vector3.Distance(start, projectile.transform.position):0.0} of its {projectile.ProjectilePawnSo.ProjectileProperties.range:0.0} range");
            };
        }
    }
}
