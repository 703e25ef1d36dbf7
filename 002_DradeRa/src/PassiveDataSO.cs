/*
 * Asset holding a passive's sprite and two text keys, made from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PassiveData", menuName = "ScriptableObjects/Passives/PassiveData")]
public class PassiveDataSO : ScriptableObject
{
    public Sprite PassiveSprite;
    public string NameKey;
    public string DescriptionKey;
}
