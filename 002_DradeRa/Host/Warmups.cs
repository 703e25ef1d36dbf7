// Part of the host example: the prefabs of more warm-up trainings (their managers with spawners, targets and scene
// objects, as the game's prefab files make them), and their scripted players.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Warmups
    {
        public static void DefinePrefabs()
        {
            // AIM_SIMULATOR: coloured targets bounce around the screen; each ability shoots a sphere of its colour from
            // the player in the middle towards the cursor.
            DefinePrefab("AimWarmUp2Manager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AimWarmUp2Manager));
                var manager = root.GetComponent<AimWarmUp2Manager>();
                // One colour for each ColorType, in its order (Blue, White, Orange, Green).
                manager.Colors = new[] { Color.blue, Color.white, new Color(1f, 0.5f, 0f), Color.green }
                    .Select((c, i) => new TargetColors { _colorType = (ColorType)i, MinionBackgroundColor = c, MinionImageColor = c }).ToList();
                manager._sphereProjectilePrefab = Prefab("AimSimulatorProjectile").GetComponent<AimSimulatorProjectile>();
                Set(manager, "playerTransform", Node("Player", root.transform).transform);
                manager.abilities = Enumerable.Range(1, 4).Select(i => Node<AimSimulatorAbilityController>("Ability" + i, root.transform)).ToArray();
                manager.BasicSpawner = Spawner(root, "AimSimulatorTarget", 4f);
                return root;
            });
            DefinePrefab("AimSimulatorTarget", () =>
            {
                var target = Node<AimSimulatorTarget>("AimSimulatorTarget", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                Set(target, "_background", Node<Image>("Background", target.transform));
                target._minionImage = Node<Image>("Minion", target.transform);
                Set(target, "_canvasGroup", Node<CanvasGroup>("Canvas", target.transform));
                return target.gameObject;
            });
            DefinePrefab("AimSimulatorProjectile", () =>
            {
                var sphere = Node<AimSimulatorProjectile>("AimSimulatorProjectile", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                sphere.GetComponent<CircleCollider2D>().isTrigger = true;
                sphere.tag = "Projectile";
                sphere._background = Node<Image>("Background", sphere.transform);
                return sphere.gameObject;
            });

            // VISUAL_PRECISION: circles grow and shrink; a click on a target (not a trap) scores by its distance from
            // the centre.
            DefinePrefab("MousePrecisionManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(MousePrecisionManager));
                var manager = root.GetComponent<MousePrecisionManager>();
                manager.basicSpawner = Spawner(root, "MousePrecisionTarget", 3.5f);
                manager.mouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                return root;
            });
            DefinePrefab("MousePrecisionTarget", () =>
            {
                var target = Node<MousePrecisionClickTarget>("MousePrecisionTarget", null, typeof(SpriteRenderer), typeof(CircleCollider2D));
                Set(target, "_spriteRenderer", target.GetComponent<SpriteRenderer>());
                Set(target, "_successSprite", Prefab("PrecisionSprite"));
                Set(target, "_mistakeSprite", Prefab("PrecisionSprite"));
                target.targetMouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                return target.gameObject;
            });
            DefinePrefab("PrecisionSprite", () => Node("PrecisionSprite", null, typeof(SpriteRenderer)));
            // AIM_BOOSTER: click targets in the middle, moving targets for the ability keys, and a side panel (in screen
            // pixels, as its overlay canvas lays it out) where the player's marker steps left or right to dodge falling
            // obstacles.
            DefinePrefab("AimMapWarmUpManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(AimMapWarmUpManager));
                var manager = root.GetComponent<AimMapWarmUpManager>();
                manager.targetSpawner = Node<AimMapSpawner>("Spawner", root.transform);
                manager.targetSpawner._sphereTargetPrefab = Prefab("AimMapTarget").GetComponent<AimMapTarget>();
                // The ability targets' colour, then the click targets'.
                manager.targetSpawner.sphereColors = new[] { Color.cyan, Color.yellow };
                manager.mouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                var minigame = manager.minigameManager = Node<AimMapMinigame>("Minigame", root.transform);
                minigame.aimMapWarmUpManager = manager;
                minigame.minigameBackground = Node<Image>("Background", root.transform);
                foreach (string side in new[] { "_leftPanelPlaceHolder", "_rightPanelPlaceHolder" })
                {
                    var holder = (RectTransform)Node(side.TrimStart('_'), root.transform).transform;
                    holder.sizeDelta = new Vector2(300f, 400f);
                    holder.position = new Vector3(side.Contains("left") ? 200f : 1720f, 300f, 0f);
                    Set(minigame, side, holder);
                }
                minigame.leftKeyText = Node<TextMeshProUGUI>("LeftKey", minigame.minigameBackground.transform);
                minigame.leftKeyText.transform.localPosition = new Vector3(-75f, -180f, 0f);
                minigame.rightKeyText = Node<TextMeshProUGUI>("RightKey", minigame.minigameBackground.transform);
                minigame.rightKeyText.transform.localPosition = new Vector3(75f, -180f, 0f);
                minigame.minigameCollider = Node<BoxCollider2D>("MinigameArea", root.transform);
                minigame.mainUIPrefab = Prefab("AimMapCharacter");
                minigame.obstacleUIPrefab = Prefab("AimMapObstacle");
                return root;
            });
            DefinePrefab("AimMapTarget", () =>
            {
                var target = Node<AimMapTarget>("AimMapTarget", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                Set(target, "_canvasGroup", Node<CanvasGroup>("Canvas", target.transform));
                Set(target, "_background", Node<Image>("Background", target.transform));
                Set(target, "_text", Node<TextMeshProUGUI>("Key", target.transform));
                return target.gameObject;
            });
            DefinePrefab("AimMapCharacter", () =>
            {
                GameObject character = Node("AimMapCharacter", null, typeof(BoxCollider2D));
                character.GetComponent<BoxCollider2D>().size = new Vector2(60f, 60f);
                return character;
            });
            DefinePrefab("AimMapObstacle", () =>
            {
                var obstacle = Node<AimMapObstacle>("AimMapObstacle", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                obstacle.GetComponent<CircleCollider2D>().radius = 30f;
                return obstacle.gameObject;
            });
            // DODGE_WARMUP: targets appear around the middle; a move-click on each, as fast as can be.
            DefinePrefab("DodgeWarmUpManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(DodgeWarmUpManager));
                var manager = root.GetComponent<DodgeWarmUpManager>();
                manager.DodgeSpawner = Spawner(root, "ClickTarget", 4f);
                manager.mouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                return root;
            });
            DefinePrefab("ClickTarget", () =>
            {
                var target = Node<ClickTarget>("ClickTarget", null, typeof(CircleCollider2D));
                Set(target, "_canvasGroup", Node<CanvasGroup>("Canvas", target.transform));
                Set(target, "_text", Node<TextMeshProUGUI>("Key", target.transform));
                return target.gameObject;
            });
            // SMITE_WARMUP: allies around a monster shoot it down; the smite key on the monster once its health is within
            // smite damage. The scene's spell slots panel, the spells' info texts and the gold popups come with it.
            DefinePrefab("SmiteWarmUpManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(SmiteWarmUpManager));
                var target = Node<SmiteWarmUpTarget>("Monster", root.transform, typeof(CircleCollider2D));
                Set(target, "_healthBarImage", Node<Image>("HealthBar", target.transform));
                Set(target, "_healthNumber", Node<TextMeshProUGUI>("Health", target.transform));
                Set(root.GetComponent<SmiteWarmUpManager>(), "_target", target);
                var spawner = Node<SmiteWarmUpSpawner>("Allies", root.transform);
                Set(spawner, "_allyPrefab", Prefab("SmiteWarmUpAlly").GetComponent<SmiteWarmUpAlly>());
                Set(root.GetComponent<SmiteWarmUpManager>(), "_allySpawner", spawner);
                Node("Spells", root.transform, typeof(ConfigurationItemSpells));
                Node("SpellsInfo", root.transform, typeof(SummonerSpellsInfoText));
                GoldPopups(root);
                return root;
            });
            DefinePrefab("SmiteWarmUpAlly", () =>
            {
                var ally = Node<SmiteWarmUpAlly>("SmiteWarmUpAlly", null);
                Set(ally, "_projectilePrefab", Prefab("SmiteWarmUpProjectile").GetComponent<SmiteWarmUpProjectile>());
                Set(ally, "_projectileColor", Color.cyan);
                Set(ally, "_projectileSizeRange", new RangeValues(0.2f, 0.4f));
                return ally.gameObject;
            });
            DefinePrefab("SmiteWarmUpProjectile", () =>
            {
                GameObject projectile = Node("SmiteWarmUpProjectile", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SmiteWarmUpProjectile));
                projectile.GetComponent<CircleCollider2D>().isTrigger = true;
                Node("Sprite", projectile.transform, typeof(SpriteRenderer));
                return projectile;
            });
            DefinePrefab("GoldText", () =>
            {
                GameObject gold = Node("GoldText", null);
                Node("Text", gold.transform, typeof(TextUIElement));
                return gold;
            });
            // SPACING_WARMUP: the player's sphere, moved by the move-click, keeps between the enemy's two circles.
            DefinePrefab("SpacingWarmUpManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(SpacingWarmUpManager));
                var manager = root.GetComponent<SpacingWarmUpManager>();
                var player = Node<PlayerSphereWarmupMovement>("Player", root.transform, typeof(SpriteRenderer));
                Set(player, "mouseHitPrefab", Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>());
                Set(manager, "_player", player);
                Set(manager, "_playerSpriteRenderer", player.GetComponent<SpriteRenderer>());
                GameObject enemy = Node("Enemy", root.transform, typeof(SpacingWarmUpEnemyMovement), typeof(SpacingWarmUpEnemyCircles));
                Set(enemy.GetComponent<SpacingWarmUpEnemyCircles>(), "_interiorCircle", Node("InteriorCircle", enemy.transform, typeof(SpriteRenderer)));
                Set(enemy.GetComponent<SpacingWarmUpEnemyCircles>(), "_exteriorCircle", Node("ExteriorCircle", enemy.transform, typeof(SpriteRenderer)));
                Set(manager, "_spacingWarmUpEnemy", enemy.GetComponent<SpacingWarmUpEnemyMovement>());
                Set(manager, "_enemyCircles", enemy.GetComponent<SpacingWarmUpEnemyCircles>());
                return root;
            });
            // FARMING: minions' health runs down; a move-click on each once its health is under the last-hit line.
            DefinePrefab("LastHitWarmUpManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(LastHitWarmUpManager));
                BasicSpawner spawner = Spawner(root, "LastHitWarmUpTarget", 4f);
                spawner.GetComponent<SpawnCircleArea>().diameter = 1f;
                Set(root.GetComponent<LastHitWarmUpManager>(), "_targetSpawner", spawner);
                GoldPopups(root);
                return root;
            });
            DefinePrefab("LastHitWarmUpTarget", () =>
            {
                var target = Node<LastHitWarmUpTarget>("LastHitWarmUpTarget", null, typeof(CircleCollider2D));
                target.HealthBar = Node<Image>("HealthBar", target.transform);
                target.ThresHold = Node<Image>("ThresHold", target.transform);
                return target.gameObject;
            });
            // KITTING_WARMUP: a move-click on the player's orb in the middle brings an enemy orb near it; an attack on
            // the enemy (attack-move and select-click, or a move-click on it) scores, before either orb's time runs out.
            DefinePrefab("KitingWarmupManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(KitingWarmupManager));
                var manager = root.GetComponent<KitingWarmupManager>();
                manager.mouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                manager.PlayerOrb = Node<KitingWarmupCentralOrb>("PlayerOrb", root.transform, typeof(CircleCollider2D));
                manager.PlayerOrb.tag = "Player";
                manager._spawner = Node<KitingWarmupSpawner>("Spawner", root.transform);
                manager._spawner._sphereTargetPrefab = Prefab("KitingWarmupTarget").GetComponent<KitingWarmupTarget>();
                // Eight spawn points around the player's orb.
                manager._spawner._spawnPositions = Enumerable.Range(0, 8).Select(i =>
                {
                    GameObject point = Node("SpawnPoint" + i, manager._spawner.transform);
                    point.transform.position = Quaternion.Euler(0f, 0f, i * 45f) * Vector3.right * 3f;
                    return point;
                }).ToArray();
                GoldPopups(root);
                return root;
            });
            DefinePrefab("KitingWarmupTarget", () =>
            {
                var target = Node<KitingWarmupTarget>("KitingWarmupTarget", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
                Set(target, "_canvasGroup", Node<CanvasGroup>("Canvas", target.transform));
                Set(target, "_background", Node<Image>("Background", target.transform));
                Set(target, "_keyText", Node<TextMeshProUGUI>("Key", target.transform));
                return target.gameObject;
            });
            // DEFENSIVE_KITING_SIMULATOR: enemy spheres close in on the player's sphere; a move-click on one attacks it
            // once in range, a move-click on the ground walks away.
            DefinePrefab("DefensiveKitingWarmUpManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(DefensiveKitingWarmUpManager));
                var manager = root.GetComponent<DefensiveKitingWarmUpManager>();
                GameObject player = Node("Player", root.transform, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(PlayerSphereWarmupMovement), typeof(PlayerSphereWarmupAttack));
                player.tag = "Player";
                Set(player.GetComponent<PlayerSphereWarmupMovement>(), "mouseHitPrefab", Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>());
                var attack = manager.playerAttack = player.GetComponent<PlayerSphereWarmupAttack>();
                Set(attack, "_attackRange", Node("AttackRange", player.transform).transform);
                Set(attack, "_autoAttackRangeRenderer", Node<SpriteRenderer>("RangeSprite", player.transform));
                Set(attack, "_autoAttackCooldownRenderer", Node<SpriteRenderer>("CooldownSprite", player.transform));
                manager._playerMovement = player.GetComponent<PlayerSphereWarmupMovement>();
                BasicSpawner spawner = Spawner(root, "EnemySphereKitingWarmUp", 4.5f);
                spawner.GetComponent<SpawnCircleArea>().diameter = 1.5f;
                Set(manager, "_targetSpawner", spawner);
                Set(manager, "attackVisualizer", Node<AttackVisualizerWarmup>("AttackVisualizer", root.transform));
                GoldPopups(root);
                return root;
            });
            DefinePrefab("EnemySphereKitingWarmUp", () =>
            {
                var enemy = Node<EnemySphereKitingWarmUp>("EnemySphereKitingWarmUp", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
                enemy.GetComponent<CircleCollider2D>().isTrigger = true;
                Set(enemy, "spriteRenderer", enemy.GetComponent<SpriteRenderer>());
                Set(enemy, "initialColor", Color.red);
                Set(enemy, "finalColor", Color.white);
                return enemy.gameObject;
            });
            // FARMING_SIMULATOR: move-click targets in the middle and, to one side, minions to last-hit.
            DefinePrefab("LastHitWarmUp2Manager", () =>
            {
                GameObject root = ComponentPrefab(typeof(LastHitWarmUp2Manager));
                var manager = root.GetComponent<LastHitWarmUp2Manager>();
                manager._minionSpawner = Spawner(root, "LastHitWarmUpTarget", 2.5f);
                manager._spawnZone = manager._minionSpawner.GetComponent<SpawnCircleArea>();
                manager._spawnZone.diameter = 1f;
                manager.TargetClickTargetSpawner = Node<ClickTargetSpawner>("ClickTargets", root.transform);
                Set(manager.TargetClickTargetSpawner, "_sphereTargetPrefab", Prefab("ClickTarget").GetComponent<ClickTarget>());
                manager.mouseHit = Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>();
                GoldPopups(root);
                return root;
            });
            // DODGE_WARM: four kinds of enemy spheres cross the screen towards the player's sphere, moved by the
            // move-click, while four abilities are cast as soon as each cooldown ends.
            DefinePrefab("DodgeCooldownManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(DodgeCooldownManager));
                var manager = root.GetComponent<DodgeCooldownManager>();
                GameObject player = Node("Player", root.transform, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PlayerSphereWarmupMovement), typeof(DodgeCooldownPlayer));
                player.GetComponent<CircleCollider2D>().isTrigger = true;
                Set(player.GetComponent<PlayerSphereWarmupMovement>(), "mouseHitPrefab", Prefab("MousePrecisionHit").GetComponent<MousePrecisionHit>());
                Set(player.GetComponent<DodgeCooldownPlayer>(), "_playerSpriteRenderer", player.GetComponent<SpriteRenderer>());
                Set(manager, "_playerMovement", player.GetComponent<PlayerSphereWarmupMovement>());
                Set(manager, "_dodgeCooldownPlayer", player.GetComponent<DodgeCooldownPlayer>());
                Set(manager, "_abilities", Enumerable.Range(1, 4).Select(i => Node<DodgeCooldownAbilityController>("Ability" + i, root.transform)).ToArray());
                Set(manager, "_spawners", Enumerable.Range(1, 4).Select(i => Node<DodgeCooldownSpawner>("Spawner" + i, root.transform)).ToArray());
                Set(manager, "_enemiesPrefab", new[] { typeof(DodgeCooldownClassicEnemy), typeof(DodgeCooldownSinoidalEnemy), typeof(DodgeCooldownInvisEnemy), typeof(DodgeCooldownRandomEnemy) }
                    .Select(type => Prefab(type.Name)).ToArray());
                return root;
            });
            foreach (System.Type enemy in new[] { typeof(DodgeCooldownClassicEnemy), typeof(DodgeCooldownSinoidalEnemy), typeof(DodgeCooldownInvisEnemy), typeof(DodgeCooldownRandomEnemy) })
                DefinePrefab(enemy.Name, () =>
                {
                    GameObject sphere = Node(enemy.Name, null, typeof(CircleCollider2D), enemy);
                    sphere.tag = "Enemies";
                    Node("Sprite", sphere.transform, typeof(SpriteRenderer));
                    return sphere;
                });
        }

        /// <summary>The canvas that shows the gold a last hit gives.</summary>
        static void GoldPopups(GameObject root)
        {
            var popups = Node<CanvasUIElementsSpawner>("UIElementsCanvas", root.transform);
            Set(popups, "_defaultCanvas", popups.transform);
            Set(popups, "_attackGoldUI", Prefab("GoldText"));
        }

        /// <summary>A spawner of a prefab in a circle around the middle of the screen.</summary>
        static BasicSpawner Spawner(GameObject root, string prefab, float radius)
        {
            var spawner = Node<BasicSpawner>("Spawner", root.transform, typeof(SpawnCircleArea));
            spawner.GetComponent<SpawnCircleArea>().circleradius = radius;
            Set(spawner, "_prefab", Prefab(prefab));
            return spawner;
        }

        // ---------- scripted players ----------

        /// <summary>AIM_SIMULATOR: while no sphere is in flight, shoot the ability of a target's colour where the sphere
        /// meets the moving target, when no target of another colour stands in the way.</summary>
        public static void PlayAimSimulator()
        {
            var manager = Object.FindObjectOfType<AimWarmUp2Manager>();
            if (manager == null || Object.FindObjectOfType<AimSimulatorProjectile>() != null) return;
            float speed = (float)Get(manager, "_speedProjectile");
            var targets = Object.FindObjectsOfType<AimSimulatorTarget>();
            foreach (AimSimulatorTarget target in targets)
            {
                AimSimulatorAbilityController ability = manager.abilities.FirstOrDefault(a => a.colorType == target.TargetColor._colorType && !a._isCooldown);
                if (ability == null) continue;
                // The sphere leaves after the cursor move and the key press (three frames).
                Vector2 v = target.GetComponent<Rigidbody2D>().velocity;
                Vector2 p = (Vector2)target.transform.position + v * 3f * Player.FrameTime;
                float t = 0f;
                for (int i = 0; i < 5; i++) t = (p + v * t).magnitude / speed;
                Vector2 aim = p + v * t;
                if (Mathf.Abs(aim.x) > 8f || Mathf.Abs(aim.y) > 4.5f) continue;
                bool blocked = targets.Any(o => o != target && o.TargetColor._colorType != target.TargetColor._colorType && Near(o.transform.position, aim));
                if (blocked) continue;
                Flow.PointAndPress(aim, ability.keyAction);
                return;
            }
        }

        /// <summary>Whether a point lies near the segment from the middle of the screen to the aim point.</summary>
        static bool Near(Vector2 point, Vector2 aim)
        {
            float along = Mathf.Clamp01(Vector2.Dot(point, aim) / aim.sqrMagnitude);
            return (point - aim * along).magnitude < 1.2f;
        }

        /// <summary>AIM_BOOSTER: point at the oldest target and press its key; in the side panel, hold the key of the
        /// lane the obstacle is not in.</summary>
        public static void PlayAimBooster()
        {
            var manager = Object.FindObjectOfType<AimMapWarmUpManager>();
            if (manager == null) return;
            var obstacle = Object.FindObjectOfType<AimMapObstacle>();
            if (obstacle != null)
            {
                bool left = Mathf.Abs(obstacle.transform.position.x - manager.minigameManager.leftKeyText.transform.position.x) < 1f;
                Hold(InputManager.GetKeyCastByAction(left ? KeyAction.evtCastAvatarSpell2 : KeyAction.evtCastAvatarSpell1).firstKeyBind.mainKey,
                     InputManager.GetKeyCastByAction(left ? KeyAction.evtCastAvatarSpell1 : KeyAction.evtCastAvatarSpell2).firstKeyBind.mainKey);
            }
            var target = (AimMapTarget)manager.targetsAlive.FirstOrDefault(t => t != null);
            if (target != null)
                Flow.PointAndPress(target.transform.position + (Vector3)target.GetComponent<Rigidbody2D>().velocity * Player.FrameTime, target.keyAction);
        }

        static void Hold(KeyCode key, KeyCode other)
        {
            if (Input.GetKey(other)) FrameLoop.KeyUp(other);
            if (!Input.GetKey(key)) FrameLoop.KeyDown(key);
        }

        /// <summary>DODGE_WARMUP: move-click on the oldest target.</summary>
        public static void PlayDodgeWarmUp()
        {
            ClickTarget target = Object.FindObjectsOfType<ClickTarget>().FirstOrDefault();
            if (target != null) Flow.PointAndPress(target.transform.position, KeyAction.evtPlayerMoveClick);
        }

        /// <summary>SMITE_WARMUP: the smite key on the monster once its health is within smite damage.</summary>
        public static void PlaySmiteWarmUp()
        {
            var target = Object.FindObjectOfType<SmiteWarmUpTarget>();
            if (target != null && target.IsAlive() && (bool)Get(target, "_inSmiteThreshold") && (bool)Get(target, "_canTakeSmite"))
                Flow.PointAndPress(target.transform.position, target.GetInteractionKey());
        }

        /// <summary>SPACING_WARMUP: hold the move-click with the cursor midway between the enemy's circles, on the side
        /// of the enemy towards the player (towards the middle of the screen near its edges).</summary>
        public static void PlaySpacingWarmUp()
        {
            var manager = Object.FindObjectOfType<SpacingWarmUpManager>();
            KeyCode move = InputManager.GetKeyCastByAction(KeyAction.evtPlayerMoveClick).firstKeyBind.mainKey;
            if (manager == null || !manager.enabled)
            {
                if (Input.GetKey(move)) FrameLoop.KeyUp(move);
                return;
            }
            var circles = (SpacingWarmUpEnemyCircles)Get(manager, "_enemyCircles");
            Vector2 enemy = circles.transform.position, player = ((Component)Get(manager, "_player")).transform.position;
            float distance = (circles.GetMinDistanceFromPlayer() + circles.GetMaxDistanceFromPlayer()) / 2f;
            Vector2 aim = enemy + (player - enemy).normalized * distance;
            if (Mathf.Abs(aim.x) > 8f || Mathf.Abs(aim.y) > 4.5f) aim = enemy - enemy.normalized * distance;
            Flow.Point(aim);
            if (!Input.GetKey(move)) FrameLoop.KeyDown(move);
        }

        /// <summary>FARMING: move-click on a minion once its health is under the last-hit line.</summary>
        public static void PlayFarming()
        {
            LastHitWarmUpTarget target = Object.FindObjectsOfType<LastHitWarmUpTarget>()
                .FirstOrDefault(t => (float)Get(t, "_health") < (float)Get(t, "_thresHold") - 2f);
            if (target != null) Flow.PointAndPress(target.transform.position, KeyAction.evtPlayerMoveClick);
        }

        /// <summary>KITTING_WARMUP: move-click on the enemy orb when there is one, else on the player's orb.</summary>
        public static void PlayKitingWarmUp()
        {
            var manager = Object.FindObjectOfType<KitingWarmupManager>();
            if (manager == null || !manager.enabled || manager.PlayerOrb == null) return;
            Vector3 target = manager.Enemies.Count > 0 ? manager.Enemies[0].transform.position : manager.PlayerOrb.transform.position;
            Flow.PointAndPress(target, KeyAction.evtPlayerMoveClick);
        }

        /// <summary>DEFENSIVE_KITING_SIMULATOR: walk away from an enemy that comes close; otherwise, between attacks,
        /// a move-click on the nearest enemy.</summary>
        public static void PlayDefensiveKiting()
        {
            var manager = Object.FindObjectOfType<DefensiveKitingWarmUpManager>();
            if (manager == null || !manager.enabled) return;
            Vector3 player = manager._playerMovement.transform.position;
            EnemySphereKitingWarmUp enemy = Object.FindObjectsOfType<EnemySphereKitingWarmUp>().Where(e => e.IsAlive())
                .OrderBy(e => (e.transform.position - player).sqrMagnitude).FirstOrDefault();
            if (enemy == null) return;
            Vector3 away = player - enemy.transform.position;
            AttackHandlerWarmup attacks = manager.playerAttack.AttackHandler;
            if (away.magnitude < 1.3f)
            {
                Vector3 to = player + away.normalized * 2f;
                if (Mathf.Abs(to.x) > 7.5f || Mathf.Abs(to.y) > 4f) to = player - player.normalized * 2f;
                Flow.PointAndPress(to, KeyAction.evtPlayerMoveClick);
            }
            else if (!attacks.IsAttacking() && !attacks.AttackOnCooldown() && (Object)Get(manager.playerAttack, "_target") != enemy)
                Flow.PointAndPress(enemy.transform.position, KeyAction.evtPlayerMoveClick);
        }

        /// <summary>FARMING_SIMULATOR: last-hit a minion under the line, else move-click the oldest target.</summary>
        public static void PlayFarmingSimulator()
        {
            var manager = Object.FindObjectOfType<LastHitWarmUp2Manager>();
            if (manager == null || !manager.enabled) return;
            Component target = Object.FindObjectsOfType<LastHitWarmUpTarget>().FirstOrDefault(t => (float)Get(t, "_health") < (float)Get(t, "_thresHold") - 2f);
            if (target == null) target = manager.targetsAlive.FirstOrDefault(t => t != null);
            if (target != null) Flow.PointAndPress(target.transform.position, KeyAction.evtPlayerMoveClick);
        }

        static readonly Dictionary<Object, (Vector3, float)> Seen = new Dictionary<Object, (Vector3, float)>();

        /// <summary>DODGE_WARM: cast each ability once its cooldown ends; step aside (by attack-move) from the spheres whose course
        /// passes near the player's sphere within the next second, and keep near the middle.</summary>
        public static void PlayDodgeCooldown()
        {
            var manager = Object.FindObjectOfType<DodgeCooldownManager>();
            if (manager == null || !manager.enabled) return;
            foreach (DodgeCooldownAbilityController ability in (DodgeCooldownAbilityController[])Get(manager, "_abilities"))
                if (ability.enabled && !(bool)Get(ability, "_isCooldown"))
                    Flow.Press(InputManager.GetKeyCastByAction((KeyAction)Get(ability, "_keyAction")).firstKeyBind.mainKey);
            Transform player = ((Component)Get(manager, "_dodgeCooldownPlayer")).transform;
            Vector2 p = player.position, push = Vector2.zero;
            foreach (DodgeCooldownBasicEnemy enemy in Object.FindObjectsOfType<DodgeCooldownBasicEnemy>())
            {
                Vector2 e = enemy.transform.position;
                bool known = Seen.TryGetValue(enemy, out var last);
                Seen[enemy] = (e, Time.time);
                if (!known || Time.time <= last.Item2) continue;
                Vector2 v = (e - (Vector2)last.Item1) / (Time.time - last.Item2);
                float t = v.sqrMagnitude > 0f ? Mathf.Clamp(Vector2.Dot(p - e, v) / v.sqrMagnitude, 0f, 1f) : 0f;
                Vector2 closest = e + v * t;
                float danger = 0.5f * (enemy.transform.lossyScale.x + player.lossyScale.x) + 0.6f - (closest - p).magnitude;
                if (danger > 0f) push += ((p - closest).sqrMagnitude > 0.0001f ? (p - closest).normalized : new Vector2(-v.y, v.x).normalized) * danger / (t + 0.2f);
            }
            // Moves by attack-move: the move-click's button is also the third ability's second bind.
            if (push != Vector2.zero) Flow.PointAndPress(p + push.normalized * 1.5f - p * 0.1f, KeyAction.evtPlayerAttackMoveClick);
            else if (p.magnitude > 2.5f && Time.frameCount % 30 == 0) Flow.PointAndPress(Vector3.zero, KeyAction.evtPlayerAttackMoveClick);
        }

        /// <summary>VISUAL_PRECISION: click the middle of each target (never a trap) once it has grown.</summary>
        public static void PlayVisualPrecision()
        {
            MousePrecisionClickTarget target = Object.FindObjectsOfType<MousePrecisionClickTarget>()
                .FirstOrDefault(t => t.name == "Target" && t.GetComponent<CircleCollider2D>().enabled && (float)Get(t, "_reactionTimer") > 0.5f);
            if (target != null) Flow.PointAndPress(target.transform.position, KeyAction.evtPlayerMoveClick);
        }
    }
}
