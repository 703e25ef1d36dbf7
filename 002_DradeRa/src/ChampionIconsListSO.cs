/*
 * Maps champion names to icon sprites in an editor-created asset; lookups scan the list in order
 * by exact string match.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Sprite List", menuName = "ScriptableObjects/Sprites/ChampionIconsList", order = 1)]
public class ChampionIconsListSO : ScriptableObject
{
    [SerializeField] private List<ChampionIcon> spriteList;
    /// <summary>
    /// Every entry is checked without stopping, so if two entries share a name the later one's
    /// sprite is returned; an unknown key gives null.
    /// </summary>
    public Sprite GetSprite(string championKey)
    {
        Sprite toReturn = null;
        foreach (var item in spriteList)
        {
            if (item.ChampionName == championKey)
            {
                toReturn = item.Image;
            }
        }
        return toReturn;
    }

    public int GetSpriteCount()
    {
        return spriteList.Count;
    }

}

[System.Serializable]
public class ChampionIcon
{
    public string ChampionName;
    public Sprite Image;
}
