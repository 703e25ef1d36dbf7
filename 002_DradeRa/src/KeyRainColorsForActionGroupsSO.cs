/*
 * Maps each key-rain action group to a display color set in the asset; GetActionGroupColor scans
 * the entries in order and returns the first match, or magenta when no entry matches.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "KeyRainGroupColors", menuName = "ScriptableObjects/KeyRain/KeyRainGroupColors")]
public class KeyRainColorsForActionGroupsSO : ScriptableObject
{
    [System.Serializable]
    private struct ColorByActionGroupData
    {
        [SerializeField] private KeyRainActionGroup _actionGroupID;
        [SerializeField] private Color _color;
        public KeyRainActionGroup ActionGroupID => _actionGroupID;
        public Color Color => _color;
    }
    /// <summary>
    /// Returned for any group that has no entry in _colorsByGroups.
    /// </summary>
    private static readonly Color DEFAULT_COLOR = Color.magenta;

    [SerializeField] private ColorByActionGroupData[] _colorsByGroups;

    public Color GetActionGroupColor(KeyRainActionGroup actionGroupID)
    {
        Color color = DEFAULT_COLOR;
        foreach (ColorByActionGroupData colorData in _colorsByGroups)
        {
            if (colorData.ActionGroupID == actionGroupID)
            {
                color = colorData.Color;
                break;
            }
        }
        return color;
    }
}
