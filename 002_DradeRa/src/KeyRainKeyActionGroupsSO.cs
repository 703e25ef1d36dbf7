/*
 * Stores which key actions belong to each key-rain action group and answers lookups both ways: the
 * actions of a group and the group of an action. Both lookups scan the entries in order and stop
 * at the first match.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "KeyRainActionGroups", menuName = "ScriptableObjects/KeyRain/KeyRainActionGroups")]
public class KeyRainKeyActionGroupsSO : ScriptableObject
{
    [System.Serializable]
    private struct KeyRainActionGroupData
    {
        [SerializeField] private KeyRainActionGroup _keyRainActionGroup;
        [SerializeField] private List<KeyAction> _keyAction;
        public KeyRainActionGroup GroupID => _keyRainActionGroup;
        /// <summary>
        /// Returns a new list on each access, so callers can change the result without touching the
        /// asset's data.
        /// </summary>
        public List<KeyAction> Actions => new List<KeyAction>(_keyAction);

    }
    [SerializeField] private List<KeyRainActionGroupData> _keyRainActionGroups;
    public List<KeyAction> GetKeyActionsFromGroup(KeyRainActionGroup actionGroupID)
    {
        // Stays empty when no entry has the requested group.
        List<KeyAction> defaultKeyActions = new List<KeyAction>();
        foreach (var keyRainActionGroup in _keyRainActionGroups)
        {
            bool isCorrectGroup = keyRainActionGroup.GroupID == actionGroupID;
            if (isCorrectGroup)
            {
                defaultKeyActions = keyRainActionGroup.Actions;
                break;
            }
        }
        return defaultKeyActions;
    }

    public KeyRainActionGroup GetKeyRainActionGroupByKeyAction(KeyAction keyAction)
    {
        // Stays None when no group lists the action; if several groups list it, the first one
        // wins.
        KeyRainActionGroup keyRainActionGroup = KeyRainActionGroup.None;
        foreach (var keyRainActionGroupData in _keyRainActionGroups)
        {
            bool isKeyActionInGroup = keyRainActionGroupData.Actions.Contains(keyAction);
            if (isKeyActionInGroup)
            {
                keyRainActionGroup = keyRainActionGroupData.GroupID;
                break;
            }
        }
        return keyRainActionGroup;
    }
}
