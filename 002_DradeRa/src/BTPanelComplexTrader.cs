/*
 * Exposes a behaviour tree's float variables as labelled sliders in a BTRuntimePanel.
 * SetBehaviorTree stores the tree and runs Setup, which hands the tree to the panel and appends
 * headings, spacers and sliders in display order. Each slider reads and writes an existing
 * SharedFloat by name. Each call adds another full set of rows.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
public class BTPanelComplexTrader : MonoBehaviour
{
    public BTRuntimePanel panel;
    public BehaviorTree bt;
   public void SetBehaviorTree(BehaviorTree behaviorTree)
    {
        bt = behaviorTree;
        Setup();
    }

private void Setup()
{
    // Both references must be set before SetBehaviorTree is called, or no rows are built.
    if (panel == null || bt == null)
        return;
    panel.SetBehaviorTree(bt);
    panel.CreateSpace(20f);
    panel.CreateText("Angle Variance");
    panel.CreateSpace(4f);
    AddFloatSliderBD("Max Angle", "Max Angle", 0f, 80f);
    panel.CreateSpace(2f);
    panel.CreateText("Angle to deviate from optimal one");
    panel.CreateSpace(2f);
    AddFloatSliderBD("Center Bias", "Bias", 0f, 5f);
    panel.CreateSpace(2f);
    panel.CreateText("Tendency to stick to the most optimal angle 0 no tendency 5 nearly always");
    panel.CreateSpace(10f);
    panel.CreateText("Reaction time");
    panel.CreateSpace(4f);
    AddFloatSliderBD("Max Reaction Time", "Reaction Max", 0f, 2f);
    panel.CreateSpace(2f);
    AddFloatSliderBD("Min Reaction Time", "Reaction Min", 0f, 2f);
    panel.CreateSpace(4f);
    AddFloatSliderBD("Dodge attempt chance", "DodgeAttemptChance", 0f, 1f);
    panel.CreateSpace(2f);
    panel.CreateText("Probability of trying to dodge (1) always tries dodges");
}

private SharedFloat GetOrCreateSharedFloat(string varName, float defaultValue = 0f)
{
    if (bt.GetVariable(varName) is SharedFloat sv)
        return sv;
    sv = new SharedFloat { Value = defaultValue };
    bt.SetVariable(varName, sv);
    return sv;
}

private void AddFloatSliderBD(string label, string varName, float min, float max, bool wholeNumbers = false)
{
    // A variable that is missing or not a SharedFloat gets no slider, and the row is skipped
    // without error.
    if (bt.GetVariable(varName) is not SharedFloat field)
        return;
    panel.CreateFloatSlider(label, () => field.Value, value =>
    {
        field.Value = value;
        // Writing the variable back through SetVariable keeps the tree's entry pointing at this
        // SharedFloat after each slider change.
        bt.SetVariable(varName, field);
    }, min, max);
}
}
