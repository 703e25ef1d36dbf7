/*
 * Data for one tutorial screen: body and header localization keys, subscriber alternatives used
 * when non-empty, an optional prefab, and how the screen advances.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialInfo
{
    //Setting a PopUp Prefab here will override PopUpsListSO.PopUpType.Tutorial
    [Tooltip(("If not initialized, will be PopUpsListSO.PopUpType.Tutorial"))]
    public GameObject popUpPrefab;

    public string bodyKey;
    public string headerKey;
    
    public string bodyKeyForSubscribers;
    public string headerKeyForSubscribers;
    
    /// <summary>
    /// When true, a click advances the screen; when false, closing the popup does.
    /// </summary>
    public bool skipsOnClick = true;
}
