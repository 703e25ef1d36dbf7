/*
 * Asset exposing one inspector-assigned sprite per mouse button and per special key, with no logic
 * of its own, so readers pick the field they need.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "KeyMap", menuName = "ScriptableObjects/KeyMap", order = 2)]
public class KeyMapSO : ScriptableObject
{
    public Sprite mouse0Sprite;
    public Sprite mouse1Sprite;
    public Sprite mouse2Sprite;
    public Sprite mouse3Sprite;
    public Sprite mouse4Sprite;
    public Sprite spaceSprite;
    public Sprite tabSprite;
    public Sprite enterSprite;
    public Sprite ºªSprite;
    public Sprite bloqmayusSprite;
    public Sprite shiftSprite;
    public Sprite ctrlSprite;
}
