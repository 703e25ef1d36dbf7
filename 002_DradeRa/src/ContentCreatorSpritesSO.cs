/*
 * Asset of key-to-sprite pairs filled in the inspector; it offers no lookup, so readers search
 * SpriteElements by key.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/ContentCreators/ContentCreatorSprites", fileName = "ContentCreatorSprites", order = 0)]
public class ContentCreatorSpritesSO : ScriptableObject
{
    public List<SpriteElement> SpriteElements;

    [System.Serializable]
    public class SpriteElement
    {
        public string key;
        public Sprite sprite;
    }
}
