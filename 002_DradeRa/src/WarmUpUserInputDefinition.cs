/*
 * Input-mix settings for a warm-up: five values under the same five key names, in two flavours.
 * One flavour stores plain floats and the other FloatLogaritmic values. Both write into and read
 * from a shared dictionary, and each value is located only by its key.
 */
using System.Collections.Generic;
using UnityEngine;

public class WU0KeyGroupsInputDefinition : IFSSerializable
{
    public float mainAbilitiesAndLClickPercentage;
    public float ultimateAbilityRClickAndSpellsPercentage;
    public float cameraControlPercentage;
    public float itemKeysPercentage;
    public float otherKeysPercentage;

    public void Serialize(Dictionary<string, object> fs)
    {
        // Dictionary.Add throws if any of these keys is already present, so each dictionary takes
        // this block only once.
        fs.Add("mainAbilitiesAndLClickPercentage", mainAbilitiesAndLClickPercentage);
        fs.Add("ultimateAbilityRClickAndSpellsPercentage", ultimateAbilityRClickAndSpellsPercentage);
        fs.Add("cameraControlPercentage", cameraControlPercentage);
        fs.Add("itemKeysPercentage", itemKeysPercentage);
        fs.Add("otherKeysPercentage", otherKeysPercentage);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // Each value is read by key, independent of the order in which Serialize wrote them.
        mainAbilitiesAndLClickPercentage = FSConverter.ToFloat("mainAbilitiesAndLClickPercentage", fs);
        ultimateAbilityRClickAndSpellsPercentage = FSConverter.ToFloat("ultimateAbilityRClickAndSpellsPercentage", fs);
        cameraControlPercentage = FSConverter.ToFloat("cameraControlPercentage", fs);
        itemKeysPercentage = FSConverter.ToFloat("itemKeysPercentage", fs);
        otherKeysPercentage = FSConverter.ToFloat("otherKeysPercentage", fs);
    }
}

public class WU0KeyGroupsInputProgressionDefinition : IFSSerializable
{
    public FloatLogaritmic mainAbilitiesAndLClickPercentage;
    public FloatLogaritmic ultimateAbilityRClickAndSpellsPercentage;
    public FloatLogaritmic cameraControlPercentage;
    public FloatLogaritmic itemKeysPercentage;
    public FloatLogaritmic otherKeysPercentage;

    public void Serialize(Dictionary<string, object> fs)
    {
        // Every field must be assigned before Serialize, since each is called directly; what each
        // one writes under its key is left to FloatLogaritmic.
        mainAbilitiesAndLClickPercentage.Serialize("mainAbilitiesAndLClickPercentage", fs);
        ultimateAbilityRClickAndSpellsPercentage.Serialize("ultimateAbilityRClickAndSpellsPercentage", fs);
        cameraControlPercentage.Serialize("cameraControlPercentage", fs);
        itemKeysPercentage.Serialize("itemKeysPercentage", fs);
        otherKeysPercentage.Serialize("otherKeysPercentage", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // Fresh instances are built from the dictionary, replacing any existing ones rather than
        // updating them.
        mainAbilitiesAndLClickPercentage = new FloatLogaritmic("mainAbilitiesAndLClickPercentage", fs);
        ultimateAbilityRClickAndSpellsPercentage = new FloatLogaritmic("ultimateAbilityRClickAndSpellsPercentage", fs);
        cameraControlPercentage = new FloatLogaritmic("cameraControlPercentage", fs);
        itemKeysPercentage = new FloatLogaritmic("itemKeysPercentage", fs);
        otherKeysPercentage = new FloatLogaritmic("otherKeysPercentage", fs);
    }
}
