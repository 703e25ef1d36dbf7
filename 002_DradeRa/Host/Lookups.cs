// Part of the host example: the game's two outside lookups, the profile's account link and the IP lookup at start.
// The lookup stand-in (stubs/LookupServices) runs in-process for the run on a free port of 127.0.0.1 with the accounts
// and addresses of Host/Lookups.json, and the game's two settings point at it. --visit link: the profile's account field
// given a malformed name, an unknown one and a known one (linked: the profile keeps its name and puuid, and the next
// run's profile shows it, then clears it).
using System;
using System.IO;
using TMPro;
using UnityEngine;
using static DradeRaHost.Flow;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Lookups
    {
        /// <summary>Starts the stand-in for the run (disposed after it), points the game's settings at it and adds the visit.</summary>
        public static IDisposable Start()
        {
            var server = new LookupServices.LookupServer(Path.Combine(AppContext.BaseDirectory, "Lookups.json"));
            RiotAPIFunctions.RiotAPIServer.AccountLookupUrl = server.AccountLookupUrl;
            UserIp.LookupUrl = server.IpLookupUrl;
            Console.WriteLine($"[host] account and IP lookup stand-in: {server.AccountLookupUrl}, {server.IpLookupUrl}");
            UserIp.OnIpDataLoaded += () => Frame.Say($"IP lookup: country {UserIp.IpData.country_code}, region {UserIp.IpData.region_code}");
            Visits["link"] = VisitLink;
            return server;
        }

        static bool VisitLink()
        {
            Click(Child(MainManager.instance.header, "ProfileButton"));
            if (!(PopupsManager.instance.currentPopup is ProfilePopUp profile)) return Fail("no profile popup");
            Player.Wait(0.5f);
            var field = (TMP_InputField)Get(profile, "_riotUsernameInputField");
            var saved = Frame.Document("v3_Users/" + PlayerDB.PLAYER_KEY);
            Frame.Say($"profile: country {saved["country"]}, region {saved["region"]}; linked account shown '{field.text}'");
            if (field.text != "") return Validate(profile, "") && Close();
            foreach (string name in new[] { "Quelo", "Nobody#EUW", "Quelo#EUW" })
                if (!Validate(profile, name)) return false;
            return Close();
        }

        /// <summary>Types the name in the account field, presses validate and prints the answer and the saved profile.</summary>
        static bool Validate(ProfilePopUp profile, string name)
        {
            Type((TMP_InputField)Get(profile, "_riotUsernameInputField"), name);
            Click(Child(profile.gameObject, "ValidateRiotButton"));
            if (!Player.Until(() => !MainManager.instance.GetInTask(), 30f)) return Fail("the account check did not end");
            Player.Wait(0.5f);
            var error = (TMP_Text)Get(profile, "_riotUsernameErrorText");
            var user = Frame.Document("v3_Users/" + PlayerDB.PLAYER_KEY);
            Frame.Say($"account '{name}': " + (error.gameObject.activeSelf ? error.text : "accepted") +
                      $"; profile saved riotUsername '{user["riotUsername"]}', riotPuuid '{user["riotPuuid"]}'");
            return true;
        }

        static bool Close()
        {
            Click(Child(PopupsManager.instance.currentPopup.gameObject, "CancelButton"));
            return true;
        }
    }
}
