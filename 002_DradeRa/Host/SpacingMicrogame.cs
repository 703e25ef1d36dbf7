// Part of the host example: SPACING_MICROGAME on the MicrogameScene, made as the game's prefab files make it, and its
// scripted player. An AI caster (SpacingAI) roams, fakes out and casts its skill shot at the player; the player earns
// gold while it keeps inside the caster's ring (the skill shot's reach and a margin) and its patience drains outside.
using UnityEngine;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class SpacingMicrogame
    {
        public static void DefinePrefabs()
        {
            // The manager: the enemy's spawner (moved to the mid lane by the manager), whose ring around it is where the
            // caster retreats to after a cast, and the limits of the enemy's area (the mid lane's tier-1 towers).
            DefinePrefab("SpacingMicrogameManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(SpacingMicrogameManager));
                var manager = root.GetComponent<SpacingMicrogameManager>();
                var spawner = Node<RandomPositionCircularArea>("EnemySpawner", root.transform);
                Set(spawner, "_radiusRange", new RangeValues(2f, 5f));
                Set(manager, "_spawnerEnemy", spawner.gameObject);
                Set(manager, "_enemyLimitsTransforms", new[]
                {
                    Spacing.Anchor(root, "BlueLimit", Spacing.Position(RelevantLanePosition.Tier1Turret, Lane.Mid, MapSide.Blue)),
                    Spacing.Anchor(root, "RedLimit", Spacing.Position(RelevantLanePosition.Tier1Turret, Lane.Mid, MapSide.Red)),
                });
                return root;
            });
            // The MOBA HUD's patience bar over the player and the caster's ability box (missing art: no graphics).
            DefinePrefab("PatienceBar", () =>
            {
                GameObject bar = Node("PatienceBar", null, typeof(CanvasGroup), typeof(PatienceBarHandler), typeof(PatienceBarUIElement));
                Set(bar.GetComponent<PatienceBarUIElement>(), "_group", bar.GetComponent<CanvasGroup>());
                return bar;
            });
            DefinePrefab("AbilityBox", () =>
            {
                GameObject box = Node("AbilityBox", null, typeof(CanvasGroup), typeof(AbilityBoxUIElement));
                Set(box.GetComponent<AbilityBoxUIElement>(), "_group", box.GetComponent<CanvasGroup>());
                // The ability's slot; its active-effect border drains an image with the border's material (missing art: a
                // blank material).
                var slot = Node<CasteableSlotUI>("Slot", box.transform);
                GameObject border = Node("ActiveEffectBorder", slot.transform, typeof(UnityEngine.UI.Image));
                border.GetComponent<UnityEngine.UI.Image>().material = new Material((Shader)null);
                Set(slot, "_activeEffectBorder", border.AddComponent<UIBorderProgress>());
                Set(box.GetComponent<AbilityBoxUIElement>(), "_casteableSlot", slot);
                return box;
            });
        }

        static bool _casting;
        static float _steppedAt;

        /// <summary>Spacing, one frame: when the caster starts a cast, a move click aside (across the line from it); else,
        /// every tenth of a second, a step that keeps the champion inside the caster's ring, a little way from its edge. The
        /// camera is held on the champion (its snap key) so the points are on the screen.</summary>
        public static void PlaySpacingMicrogame()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            SpacingAI caster = Object.FindObjectOfType<SpacingAI>();
            if (champion == null || caster == null || !champion.IsInputEnabled()) return;
            Vector3 line = champion.transform.position - caster.transform.position;
            line.y = 0f;
            float ring = ((RangeDisplay)Get(Object.FindObjectOfType<SpacingMicrogameManager>(), "_rangeDisplayWalkable")).GetRange();
            bool casting = Get(caster, "_currentState") is SimpleState state && state.StateName == States.Cast;
            bool castStarts = casting && !_casting;
            _casting = casting;
            Vector3 step;
            if (castStarts) step = Flow.Aside(line);
            else if (Time.time - _steppedAt < 0.1f) return;
            else if (line.magnitude > ring - 1f) step = -line.normalized * 2f;
            else if (line.magnitude < ring - 3f) step = line.normalized * 2f;
            else return;
            _steppedAt = Time.time;
            Flow.WithCameraHeld(() => Flow.PointAndPress(champion.transform.position + step, KeyAction.evtPlayerMoveClick));
        }
    }
}
