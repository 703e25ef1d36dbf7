/*
 * Fills the header with the player's level and avatar from PlayerDB.userData. It does this once at
 * Start and again whenever PlayerDB raises OnChangedUserData while the object is enabled. Before
 * picking the avatar sprite, it resets an out-of-range avatar index to 0 and writes that back
 * through PlayerDB.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeaderProfileDisplay : MonoBehaviour
{
    [SerializeField] private Image _playerImage = null;
    [SerializeField] private TMP_Text _playerLevelText = null;
    [SerializeField] private Image _profileFomo = null;

    private void Start()
    {
        LoadProfile();
    }

    private void OnEnable()
    {
        PlayerDB.OnChangedUserData += LoadProfile;
    }

    private void OnDisable()
    {
        PlayerDB.OnChangedUserData -= LoadProfile;
    }

    private void LoadProfile()
    {
        // Nothing is shown until user data exists; a later OnChangedUserData call fills the
        // header.
        if (PlayerDB.userData == null) return;
        _playerLevelText.text = PlayerDB.userData.level.ToString();
        CheckSavedAvatarStatus();
        _playerImage.sprite = MainManager.instance.spriteLibrary.avatarSprites.GetSprite(PlayerDB.userData.avatar);
    }

    private IEnumerator CheckProfileFomoCoroutine()
    {
        while (true)
        {
            CheckProfileFomo();
            yield return new WaitForSeconds(5);
        }
    }

    private async void CheckProfileFomo()
    {
        GameObject fomoGameObject = _profileFomo.gameObject;
        fomoGameObject.SetActive(await PlayerDB.IsUserMissingAccountLinks());
    }
    private void CheckSavedAvatarStatus()
    {
        // Example: with 8 avatar sprites, a stored index of 8 fails the range check, is set to 0
        // and saved with UpdateUserDataField.
        if (PlayerDB.userData.avatar >= MainManager.instance.spriteLibrary.avatarSprites.GetSpriteCount())
        {
            Debug.LogWarning(">>>Users avatar sprite index is greater than the list we have. Setting to default.");
            PlayerDB.userData.avatar = 0;
            PlayerDB.UpdateUserDataField("avatar", PlayerDB.userData.avatar);
        }
    }
}
