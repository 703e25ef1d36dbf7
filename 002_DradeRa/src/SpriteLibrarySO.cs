/*
 * Groups four sprite lists into one asset, so avatar, training, result and task icons come from a
 * single reference.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpriteLibrary", menuName = "ScriptableObjects/Sprites/SpriteLibrary", order = 0)]
public class SpriteLibrarySO : ScriptableObject
{
    public SpriteListSO avatarSprites;
    public SpriteListSO trainingSprites;
    public SpriteListSO resultsSprites;
    public SpriteListSO trainingTaskIcons;
}
