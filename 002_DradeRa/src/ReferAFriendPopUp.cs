/*
 * Button handler that opens the refer-a-friend URL and then records the click.
 */
using TMPro;
using UnityEngine;

public class ReferAFriendPopUp : PopupParent
{
    public void OnClickReferAFriend()
    {
        OnOpenURL(SoftwareURLs.GetReferAFriendURL());
        SoftwareURLs.TrackReferAFriendURLClick();
    }
}
