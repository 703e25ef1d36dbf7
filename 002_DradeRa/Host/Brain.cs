// Part of the host example: the modular brain trainings. A training definition's mode names its brain (a DradeRa asset,
// Resources/Brains/*.json) and the brain prefab the training scene spawns for it: a MOBA training manager whose brain
// system runs the brain's modules (timer, player champion, spawner, HUD) and hands their result to the results screen.
using System.IO;
using System.Linq;
using UnityEngine;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Brain
    {
        public static void DefinePrefabs()
        {
            // The brain assets, before the training definitions that name them.
            foreach (string file in Directory.GetFiles(Path.Combine(ResourcesFolder, "Brains"), "*.json"))
            {
                ScriptableObject brain = LoadScriptableObject(typeof(DradeRa.DradeRa), File.ReadAllText(file));
                brain.name = Path.GetFileNameWithoutExtension(file);
                FrameLoop.RegisterResource("Brains/" + brain.name, brain);
            }
            DefinePrefab("BrainTrainingManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(MobaTrainingParent));
                Set(root.GetComponent<MobaTrainingParent>(), "UseBrainSystem", true);
                Controls.AddSettingsHUD(root);
                return root;
            });
        }

        /// <summary>One frame of input: aim the champion's Q at the nearest spawned actor.</summary>
        public static void Play()
        {
            ChampionController champion = MobaTrainingParent.GetChampionPlayer();
            if (champion == null) return;
            Actor target = Object.FindObjectsOfType<Actor>().Where(a => a != champion && a.gameObject.activeInHierarchy)
                .OrderBy(a => Vector3.Distance(a.transform.position, champion.transform.position)).FirstOrDefault();
            CastingSlot q = champion.SpellCasterManager.castingSlots[0];
            if (target == null || q == null) return;
            Attacks.Cast(target.transform.position, q);
        }
    }
}
