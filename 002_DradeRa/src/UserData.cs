using System;
using System.Collections.Generic;
using Firebase.Auth;
using UnityEngine;

/// <summary>
/// The player's profile, stored as the document "v3_Users/{key}". Settings, notification history
/// and performance live in their own documents and are loaded apart from it.
/// </summary>
public class UserData : IFSSerializable
{
    public string key = "";
    public string username = "";
    public string email = "";
    public int avatar;
    public int level = 1;
    public int xp;
    public int permission;
    public string teamId = "";
    public int lolRank;
    /// <summary>-1 for a rank without divisions.</summary>
    public int lolDivision = -1;
    public string country = "";
    public string region = "";
    public string language = "";
    public string platform = "";
    public bool verified;
    public long creationDate;
    public long lastSignDate;
    public long challengesDate;
    public string riotUsername = "";
    public string riotPuuid = "";
    public bool promotionOptIn;
    public BroughtBy broughtBy = new BroughtBy();

    public UserSettings settings;
    public WeeklyRoutineUserConfig weeklyRoutineUserConfig = new WeeklyRoutineUserConfig();
    public UserPerformance performance = new UserPerformance();
    public UserNotificationHistory NotificationHistory = new UserNotificationHistory();

    /// <summary>
    /// A new profile for a freshly signed-in account, or null when no one is signed in.
    /// </summary>
    public static UserData CreateDefaultUserData(FirebaseUser user)
    {
        if (user == null)
            return null;

        long now = DateTimeOffset.Now.ToUnixTimeSeconds();
        return new UserData
        {
            key = user.UserId,
            email = user.Email ?? "",
            verified = user.IsEmailVerified,
            // The account's creation time is given in milliseconds.
            creationDate = (long)(user.Metadata.CreationTimestamp / 1000),
            lastSignDate = now,
            challengesDate = now,
            language = PlayerPrefs.GetString("languageSufix"),
            platform = Application.platform.ToString(),
        };
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        fs["username"] = username;
        fs["email"] = email;
        fs["avatar"] = avatar;
        fs["level"] = level;
        fs["xp"] = xp;
        fs["permission"] = permission;
        fs["teamId"] = teamId;
        fs["lolRank"] = lolRank;
        fs["lolDivision"] = lolDivision;
        fs["country"] = country;
        fs["region"] = region;
        fs["language"] = language;
        fs["platform"] = platform;
        fs["verified"] = verified;
        fs["creationDate"] = creationDate;
        fs["lastSignDate"] = lastSignDate;
        fs["challengesDate"] = challengesDate;
        fs["riotUsername"] = riotUsername;
        fs["riotPuuid"] = riotPuuid;
        fs["promotionOptIn"] = promotionOptIn;
        // The profile is saved with a merge, so an empty referral is left out rather than
        // overwriting one assigned elsewhere.
        if (broughtBy != null && broughtBy.IsValid)
        {
            Dictionary<string, object> broughtByFs = new Dictionary<string, object>();
            broughtBy.Serialize(broughtByFs);
            fs["broughtBy"] = broughtByFs;
        }
        weeklyRoutineUserConfig.Serialize(fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        username = FSConverter.ToString("username", fs, "", false);
        email = FSConverter.ToString("email", fs, "", false);
        avatar = FSConverter.ToInt("avatar", fs, 0, false);
        level = FSConverter.ToInt("level", fs, 1, false);
        xp = FSConverter.ToInt("xp", fs, 0, false);
        permission = FSConverter.ToInt("permission", fs, 0, false);
        teamId = FSConverter.ToString("teamId", fs, "", false);
        lolRank = FSConverter.ToInt("lolRank", fs, 0, false);
        lolDivision = FSConverter.ToInt("lolDivision", fs, -1, false);
        country = FSConverter.ToString("country", fs, "", false);
        region = FSConverter.ToString("region", fs, "", false);
        language = FSConverter.ToString("language", fs, "", false);
        platform = FSConverter.ToString("platform", fs, "", false);
        verified = FSConverter.ToBool("verified", fs, false, false);
        creationDate = FSConverter.ToLong("creationDate", fs, 0, false);
        lastSignDate = FSConverter.ToLong("lastSignDate", fs, 0, false);
        challengesDate = FSConverter.ToLong("challengesDate", fs, 0, false);
        riotUsername = FSConverter.ToString("riotUsername", fs, "", false);
        riotPuuid = FSConverter.ToString("riotPuuid", fs, "", false);
        promotionOptIn = FSConverter.ToBool("promotionOptIn", fs, false, false);

        broughtBy = new BroughtBy();
        broughtBy.Deserialize(FSConverter.ToDictionary("broughtBy", fs, false));

        weeklyRoutineUserConfig = new WeeklyRoutineUserConfig();
        weeklyRoutineUserConfig.Deserialize(fs);
    }
}
