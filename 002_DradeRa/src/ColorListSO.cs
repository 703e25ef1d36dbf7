/*
 * Asset holding an inspector-set color array, with lookups past its end falling back to white
 * instead of throwing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Color List", menuName = "ScriptableObjects/Colors/ColorList", order = 0)]
public class ColorListSO : ScriptableObject
{
    [SerializeField] private Color[] colorList;

    public Color GetColor(int id)
    {
        // With three colors, id 5 returns white, while id 2 returns the last color.
        if (id >= colorList.Length)
            return new Color(1, 1, 1);

        return colorList[id];
    }

    public int GetColorCount()
    {
        return colorList.Length;
    }
}
