/*
 * Asset for a spell castable; its name is the spellType member's name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpellData", menuName = "ScriptableObjects/Spells/SpellData", order = 1)]
public class SpellDataSO : CasteableData
{
    public SpellType spellType;

    public override string GetCasteableName()
    {
        return spellType.ToString();
    }
}
