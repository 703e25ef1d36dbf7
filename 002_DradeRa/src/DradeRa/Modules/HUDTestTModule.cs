/*
 * Declares four editable fields, each also exposed as a brain value: a bool, an int limited to
 * 0–20, a float limited to 0–10 and an enum. It adds no logic of its own, so the module only shows
 * one control of each kind.
 */
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Debug/HUD Controls Test", fileName = "HUDTestTModule")]
    [ModuleInfo("Debug", "HUD Controls Test", "Exposes every UserEditable control type for HUD testing.")]
    public class HUDTestTModule : TrainingModule
    {
        [BrainValue("Enable Feature")]
        [UserEditable("Enable Feature")]
        public bool toggleField = false;

        [BrainValue("Count")]
        [UserEditable("Count", Min = 0, Max = 20)]
        public int intSlider = 5;

        [BrainValue("Speed")]
        [UserEditable("Speed", Min = 0f, Max = 10f)]
        public float floatSlider = 1f;

        [BrainValue("Difficulty")]
        [UserEditable("Difficulty")]
        public TestDifficulty difficulty = TestDifficulty.Normal;

        public enum TestDifficulty { Easy, Normal, Hard, Extreme }
    }
}
