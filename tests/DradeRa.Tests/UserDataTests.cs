// The player's profile saved and loaded through PlayerDB on the Firestore stand-in.
using Firebase.Auth;
using Firebase.Firestore;
using UnityEngine;

public class UserDataTests
{
    static Dictionary<string, object> Fields(UserData userData)
    {
        Dictionary<string, object> fs = new Dictionary<string, object>();
        userData.Serialize(fs);
        fs.Remove("lastSignDate"); // set anew at every load
        return fs;
    }

    static async Task<UserData> NewProfile()
    {
        FirebaseUser user = await StandIns.SignInNewAccount();
        UserData userData = UserData.CreateDefaultUserData(user);
        userData.username = "Tester";
        userData.avatar = 3;
        userData.level = 7;
        userData.xp = 1234;
        userData.lolRank = 5;
        userData.lolDivision = 2;
        userData.country = "ES";
        userData.region = "ES-MD";
        userData.language = "es";
        userData.riotUsername = "tester#1";
        userData.promotionOptIn = true;
        userData.broughtBy = new BroughtBy { affiliateId = "aff-1", source = "code" };
        PlayerDB.userData = userData;
        return userData;
    }

    [Fact]
    public async Task SavedProfileLoadsWithTheSameFields()
    {
        UserData saved = await NewProfile();

        Assert.True(await PlayerDB.SaveUserData());
        PlayerDB.LoadUserDataResultData load = await PlayerDB.LoadUserData();

        Assert.Equal(PlayerDB.LoadUserDataResultData.ResultType.Success, load.Result);
        Assert.NotSame(saved, PlayerDB.userData);
        Assert.Equal(saved.key, PlayerDB.userData.key);
        Assert.Equal(Fields(saved), Fields(PlayerDB.userData));
    }

    [Fact]
    public async Task StoredReferralSurvivesASaveWithoutOne()
    {
        await NewProfile();
        Assert.True(await PlayerDB.SaveUserData());

        PlayerDB.userData.broughtBy = new BroughtBy();
        Assert.True(await PlayerDB.SaveUserData());
        await PlayerDB.LoadUserData();

        Assert.Equal("aff-1", PlayerDB.userData.broughtBy.affiliateId);
        Assert.Equal("code", PlayerDB.userData.broughtBy.source);
    }

    [Fact]
    public async Task OlderProfileGetsItsMissingDatesFilledAndSaved()
    {
        FirebaseUser user = await StandIns.SignInNewAccount();
        DocumentReference document = FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(user.UserId);
        await document.SetAsync(new Dictionary<string, object>
        {
            ["username"] = "Old", ["country"] = "ES", ["region"] = "ES-MD", ["language"] = "es", ["platform"] = Application.platform.ToString(),
        });
        long before = DateTimeOffset.Now.ToUnixTimeSeconds();

        PlayerDB.LoadUserDataResultData load = await PlayerDB.LoadUserData();

        Assert.Equal(PlayerDB.LoadUserDataResultData.ResultType.Success, load.Result);
        Assert.Equal((long)(user.Metadata.CreationTimestamp / 1000), PlayerDB.userData.creationDate);
        Assert.InRange(PlayerDB.userData.challengesDate, before, DateTimeOffset.Now.ToUnixTimeSeconds());
        Dictionary<string, object> stored = (await document.GetSnapshotAsync()).ToDictionary();
        Assert.Equal(PlayerDB.userData.creationDate, Convert.ToInt64(stored["creationDate"]));
        Assert.Equal(PlayerDB.userData.challengesDate, Convert.ToInt64(stored["challengesDate"]));
        Assert.Equal("Old", PlayerDB.userData.username);
    }

    [Fact]
    public async Task MissingProfileIsNotFound()
    {
        await StandIns.SignInNewAccount();

        PlayerDB.LoadUserDataResultData load = await PlayerDB.LoadUserData();

        Assert.Equal(PlayerDB.LoadUserDataResultData.ResultType.NotFound, load.Result);
        Assert.Null(PlayerDB.userData);
    }
}
