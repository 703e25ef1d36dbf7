/*
 * Shows the player's level and avatar from PlayerDB at start, and again whenever PlayerDB reports
 * changed user data while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResultsHeaderController : MonoBehaviour
{
    [Header("Profile")]
    public Image playerImage;
    public TextMeshProUGUI playerLevel;
    public SpriteLibrarySO spriteLibrary;

    private void OnEnable()
    {
        PlayerDB.OnChangedUserData += LoadProfile;
    }

    private void OnDisable()
    {
        PlayerDB.OnChangedUserData -= LoadProfile;
    }
    
    private void Start()
    {
        LoadProfile();
    }

    private void LoadProfile()
    {
        playerLevel.text = (PlayerDB.userData.level).ToString();
        // Must come before the sprite lookup so the avatar index is within the library.
        CheckSavedAvatarStatus();
        playerImage.sprite = spriteLibrary.avatarSprites.GetSprite(PlayerDB.userData.avatar);
    }

    private void CheckSavedAvatarStatus() {
        // An index past the sprite list is reset to 0, both locally and in PlayerDB's stored user
        // data.
        if (PlayerDB.userData.avatar >= spriteLibrary.avatarSprites.GetSpriteCount()) {
            Debug.LogWarning(">>>Users avatar sprite index is greater than the list we have. Setting to default.");
            PlayerDB.userData.avatar = 0;
            PlayerDB.UpdateUserDataField("avatar", PlayerDB.userData.avatar);
        }
    }

}
