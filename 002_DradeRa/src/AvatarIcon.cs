/*
 * Shows a sprite on an image and records the id of the icon that was set with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarIcon : MonoBehaviour
{
    public Image icon;
    [HideInInspector]
    public int iconId;

    public void SetIcon(Sprite newIcon, int newIconId)
    {
        icon.sprite = newIcon;
        iconId = newIconId;
    }
}
