/*
 * Shows the player's profile popup: on enable it fills avatar, name, email, level, rank and Riot
 * username from PlayerDB.userData, and builds a working weekly routine config that the
 * RankPickerUI edits. SaveChanges assigns that config back and saves when the rank or the avatar
 * differs from what was loaded, while OnCancel restores the loaded avatar. _oldAvatarId also marks
 * the first load, so text fields are filled once per instance but the avatar image refreshes on
 * every enable, after the avatar picker may have changed it. Riot username validation awaits
 * RiotAPIServer and stores the result through a partial field update.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePopUp : PopupParent
{
    [Space]
    public Image profileImage;

    public GameObject avatarPopUpPrefab;

    [Header("League Ranks")]
    public TextMeshProUGUI ugLevel;
    public Image lolRankIcon;
    public TextMeshProUGUI lolDivisionTMP;
    public TextMeshProUGUI lolRankDivisionTMP;
    public SpriteListSO lolRankSprites;

    [Header("Personal Data")]
    public TextMeshProUGUI username;
    public TMP_InputField emailInputField;
    public GameObject changePasswordPopUpPrefab;
    public TMP_InputField favoriteLolTeamInput;

    [SerializeField] private TMP_InputField _riotUsernameInputField;
    [SerializeField] private TMP_Text _riotUsernameErrorText;
    [SerializeField] private TMP_Text _riotUsernameSuccessText;
    [SerializeField] private RankPickerUI _leagueRankPicker;


    /// <summary>
    /// Working config that rank picks change; it reaches PlayerDB only through SaveChanges.
    /// </summary>
    private WeeklyRoutineUserConfig _temporalRoutineConfig;
    private string _temporalRiotUserName;

    private void OnEnable()
    {
        LoadProfile();
        // Built from the stored config before the picker is wired to it; SaveChanges later
        // compares Rank on both objects and assigns this one back.
        _temporalRoutineConfig = new(PlayerDB.userData.weeklyRoutineUserConfig);
        _leagueRankPicker.OnRankSelected += _temporalRoutineConfig.SetRank;
    }

    private void LoadProfile()
    {
        var userData = PlayerDB.userData;

        profileImage.sprite = MainManager.instance.spriteLibrary.avatarSprites.GetSprite(userData.avatar);
        // After the first load this keeps the avatar seen then, so later enables refresh only the
        // image and OnCancel can still restore the original.
        if (_oldAvatarId != -1) return;

        _oldAvatarId = userData.avatar;

        username.text = userData.username;
        emailInputField.text = userData.email;

        ugLevel.text = userData.level.ToString();
        LoadUserRankDivision(userData);

        _riotUsernameInputField.text = userData.riotUsername;
    }

    private void LoadUserRankDivision(UserData userData)
    {
        lolRankIcon.sprite = lolRankSprites.GetSprite(userData.lolRank);
        // A division of -1 blanks the division text and shows only the localized rank name,
        // falling back to empty when the lookup returns null.
        if (userData.lolDivision == -1)
        {
            lolDivisionTMP.text = "";
            lolRankDivisionTMP.text = LocalizationManager.instance.GetLocalizedValue(string.Format("CONFIG.LEVEL_{0}", userData.lolRank)) ?? "";
            return;
        }

        // Example: lolRank 3 with lolDivision 2 looks up CONFIG.LEVEL_3 and shows that name
        // followed by 2.
        lolDivisionTMP.text = userData.lolDivision.ToString();
        lolRankDivisionTMP.text = string.Format("{0} {1}", LocalizationManager.instance.GetLocalizedValue(string.Format("CONFIG.LEVEL_{0}", userData.lolRank)), userData.lolDivision);
    }

    /// <summary>
    /// -1 until the first LoadProfile; afterwards the avatar id read on that load.
    /// </summary>
    private int _oldAvatarId = -1;

    public void SaveChanges()
    {
        // The avatar check covers SelectAvatar.OnSave, which writes the new id straight into
        // PlayerDB.userData without saving.
        if (_temporalRoutineConfig.Rank != PlayerDB.userData.weeklyRoutineUserConfig.Rank || PlayerDB.userData.avatar != _oldAvatarId)
        {
            PlayerDB.userData.weeklyRoutineUserConfig = _temporalRoutineConfig;
            PlayerDB.SaveUserData();
        }
        PopupsManager.instance.Close();
    }

    public void OpenEditPassword()
    {
        PopupsManager.instance.OpenPopUp(changePasswordPopUpPrefab);
    }

    public void OnOpenLeagueRankConfiguration()
    {
        // When the opened popup closes, the rank and division display is reloaded from PlayerDB.
        PopupsManager.instance.OpenPopUp(MainManager.instance.popupsPrefabs[7]).OnClosedPopUpEvent += OnCloseLeagueRankConfiguration;
    }

    private void OnCloseLeagueRankConfiguration()
    {
        LoadUserRankDivision(PlayerDB.userData);
    }

    public void OpenChangeProfileIcon()
    {
        PopupsManager.instance.OpenPopUp(avatarPopUpPrefab);
    }

    public async void OnValidateRiotUsername()
    {
        var newRiotUsername = _riotUsernameInputField.text;

        _riotUsernameErrorText.gameObject.SetActive(false);
        _riotUsernameSuccessText.gameObject.SetActive(false);

        // If the <newRiotUsername> is empty, and the previous username is not, simply clean the values... Else, do proper validation
        if(string.IsNullOrEmpty(newRiotUsername) && !string.IsNullOrEmpty(PlayerDB.userData.riotUsername))
        {
            SetUserSummonerAndRiotPuuid("", "");
            _riotUsernameSuccessText.gameObject.SetActive(true);
            return;
        }

        // An unchanged non-empty name skips the server call and only shows success.
        if (!string.IsNullOrEmpty(newRiotUsername) && newRiotUsername == PlayerDB.userData.riotUsername)
        {
            Debug.Log(">>>Username is the same as before!");
            _riotUsernameSuccessText.gameObject.SetActive(true);
            return;
        }

        // The busy state is cleared after both the valid and the invalid outcome.
        MainManager.instance.SetInTask(true);
        var validationResult = await RiotAPIFunctions.RiotAPIServer.ValidateUsername(newRiotUsername);
        // On success the second item is passed on as the Riot puuid; on failure it is the error
        // text shown to the user.
        var (isValid, error) = validationResult;

        if (!isValid)
        {
            _riotUsernameErrorText.gameObject.SetActive(true);
            _riotUsernameErrorText.text = error;
        }
        else
        {
            Debug.Log(">>>User validation completed. Assigning username " + newRiotUsername + " and riot Puuid " + error);
            await SetUserSummonerAndRiotPuuid(newRiotUsername, error);
        }

        MainManager.instance.SetInTask(false);
    }

    /// <summary>
    /// Updates the in-memory user data first, then sends only the two Riot fields; the stored
    /// username is read from the input field.
    /// </summary>
    private async Task SetUserSummonerAndRiotPuuid(string riotUsername, string riotPuuid)
    {
        PlayerDB.userData.riotPuuid = riotPuuid;
        PlayerDB.userData.riotUsername = _riotUsernameInputField.text;

        _riotUsernameSuccessText.gameObject.SetActive(true);
        var fieldsToUpdate = new Dictionary<string, object>
        {
            {"riotPuuid", PlayerDB.userData.riotPuuid},
            {"riotUsername", PlayerDB.userData.riotUsername}
        };

        await PlayerDB.UpdateUserDataFields(fieldsToUpdate);
    }

    public void OnCancel()
    {
        // Restores an avatar picked in SelectAvatar but not kept through SaveChanges.
        if (_oldAvatarId != -1) PlayerDB.userData.avatar = _oldAvatarId;
        PopupsManager.instance.Close();
    }
}
