/*
 * Unity asset wrapping one inspector-edited MinionSO, and GetMinionSO returns that same instance
 * rather than a copy.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MinionDefinition", menuName = "ScriptableObjects/MinionDefinition", order = 1)]
public class MinionScriptableObject : ScriptableObject
{
    [SerializeField]
    private MinionSO _minionSO;

    public MinionSO GetMinionSO()
    {
        return _minionSO;
    }
}
