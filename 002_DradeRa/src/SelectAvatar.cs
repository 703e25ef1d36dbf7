/*
 * Lets the player pick an avatar from a toggle grid or with next/previous buttons and shows the
 * choice as a large preview. The grid is built once, one toggle per library sprite, and each
 * icon's id equals its list index, which the arrow buttons rely on. OnSave writes the id into
 * PlayerDB.userData without persisting it; the profile popup detects the change and saves it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectAvatar : PopupParent
{
    [Space]
    public Image currentProfilePicture;
    public ToggleGroup avatarToggleGroupLayout;

    public GameObject avatarSelectionItemPrefab;
    List<AvatarIcon> avatarList = new List<AvatarIcon>();
    int currentAvatarSelected;

    void OnEnable()
    {
        LoadProfile();

        InstantiateAvatarIcons();
        // Switches the current avatar's toggle on so the group matches the stored avatar when the
        // popup is reopened.
        SetSelectedAvatar(currentAvatarSelected, true);
    }

    private void LoadProfile()
    {
        var userData = PlayerDB.userData;
        currentAvatarSelected = userData.avatar;
        currentProfilePicture.sprite = MainManager.instance.spriteLibrary.avatarSprites.GetSprite(currentAvatarSelected);
    }

    private void InstantiateAvatarIcons()
    {
        // Builds only on the first enable; later enables reuse the existing toggles.
        if (avatarList.Count == 0)
        {
            for (int i = 0; i < MainManager.instance.spriteLibrary.avatarSprites.GetSpriteCount(); i++)
            {
                var toggleGameObject = Instantiate(avatarSelectionItemPrefab, avatarToggleGroupLayout.transform);
                var newAvatar = toggleGameObject.GetComponent<AvatarIcon>();
                newAvatar.SetIcon(MainManager.instance.spriteLibrary.avatarSprites.GetSprite(i), i);

                var newAvatarToggle = toggleGameObject.GetComponent<Toggle>();
                newAvatarToggle.group = avatarToggleGroupLayout;
                newAvatarToggle.onValueChanged.AddListener((a) => SelectIcon(newAvatar));

                avatarList.Add(newAvatar);

                if (i == currentAvatarSelected)
                {
                    // Set without notification, so building the grid does not call SelectIcon.
                    newAvatarToggle.SetIsOnWithoutNotify(true);
                }
            }
        }
    }

    private void SetSelectedAvatar(int selectedAvatarId, bool notifyToggle = false)
    {
        if (notifyToggle)
        {
            // Turning an off toggle on fires onValueChanged, which reaches SelectIcon and runs
            // this method again with the same id.
            avatarList[selectedAvatarId].GetComponent<Toggle>().isOn = true;
        }

        currentAvatarSelected = selectedAvatarId;
        currentProfilePicture.sprite = MainManager.instance.spriteLibrary.avatarSprites.GetSprite(currentAvatarSelected);
    }

    public void OnSelectNextIcon()
    {
        var newId = currentAvatarSelected + 1;
        // Wraps around: with 10 avatars, id 9 moves to 0.
        if (newId >= avatarList.Count)
        {
            newId = 0;
        }
        SetSelectedAvatar(newId, true);
    }

    public void OnSelectPreviousIcon()
    {
        var newId = currentAvatarSelected - 1;
        // With 10 avatars, id 0 wraps to 9.
        if (newId < 0)
        {
            newId = avatarList.Count - 1;
        }
        SetSelectedAvatar(newId, true);
    }

    public void SelectIcon(AvatarIcon selectedAvatar)
    {
        SetSelectedAvatar(selectedAvatar.iconId, false);
    }

    public void OnSave()
    {
        PlayerDB.userData.avatar = currentAvatarSelected;
        PopupsManager.instance.Close();
    }
}
