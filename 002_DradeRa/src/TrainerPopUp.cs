/*
 * Popup whose header and body texts are set by handing localization keys to its LocalizedTMP
 * fields.
 */
using TMPro;
using UnityEngine;

public class TrainerPopUp : PopupParent
{
    [SerializeField] private LocalizedTMP headerText;
    [SerializeField] private LocalizedTMP bodyText;

    public void Initialize()
    {
        
    }

    public void SetHeaderText(string headerKey)
    {
        headerText.SetKey(headerKey);
    }
    
    public void SetBodyText(string bodyKey)
    {
        bodyText.SetKey(bodyKey);
    }

    public void SetImage(Sprite sprite)
    {
        
    }
}
