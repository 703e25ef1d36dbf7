/*
 * Asset holding a popup prefab and an ordered array of image-only screens.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Tutorial", menuName = "ScriptableObjects/Tutorials/TrainingTutorial")]
public class TrainingTutorial : ScriptableObject
{
    public GameObject popupPrefab;
    public TrainingTutorialInfo[] screens;
}
