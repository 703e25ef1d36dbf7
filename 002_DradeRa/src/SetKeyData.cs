/*
 * Holds display text and a sprite for one key.
 */
using UnityEngine;

public struct SetKeyData
{
    public string keyShowText;
    public Sprite keyShowSprite;
}
