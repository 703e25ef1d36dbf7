// Stand-in for the Firebase Auth back end: the local accounts, kept in accounts.json under the stand-in's "auth" folder,
// and the signed-in user id kept in session.json so that a restart restores the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    internal sealed class LocalAccount
    {
        public string uid;
        public string email;
        public string passwordSalt;
        public string passwordHash;
        public string googleSubject;
        public bool emailVerified;
        public List<string> providers = new List<string>();
        public ulong creationTimestamp;
    }

    internal sealed class LocalAccounts
    {
        private readonly object _lock = new object();
        private List<LocalAccount> _accounts;

        private static string AccountsFile => Path.Combine(StandInData.SubFolder("auth"), "accounts.json");
        private static string SessionFile => Path.Combine(StandInData.SubFolder("auth"), "session.json");

        internal static ulong NowMilliseconds => (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private List<LocalAccount> Accounts
        {
            get
            {
                if (_accounts == null)
                {
                    _accounts = File.Exists(AccountsFile)
                        ? JsonConvert.DeserializeObject<List<LocalAccount>>(File.ReadAllText(AccountsFile)) ?? new List<LocalAccount>()
                        : new List<LocalAccount>();
                }
                return _accounts;
            }
        }

        public LocalAccount FindByEmail(string email)
        {
            lock (_lock)
            {
                return Accounts.FirstOrDefault(a => a.email != null && string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
            }
        }

        public LocalAccount FindByUid(string uid)
        {
            lock (_lock)
            {
                return Accounts.FirstOrDefault(a => a.uid == uid);
            }
        }

        public LocalAccount FindByGoogleSubject(string subject)
        {
            lock (_lock)
            {
                return Accounts.FirstOrDefault(a => a.googleSubject == subject);
            }
        }

        public LocalAccount Create(string uid, string email)
        {
            lock (_lock)
            {
                var account = new LocalAccount
                {
                    uid = uid ?? NewUid(),
                    email = email,
                    creationTimestamp = NowMilliseconds,
                };
                Accounts.Add(account);
                return account;
            }
        }

        public void Save()
        {
            lock (_lock)
            {
                StandInData.WriteAllText(AccountsFile, JsonConvert.SerializeObject(Accounts, Formatting.Indented));
            }
        }

        public string LoadSession()
        {
            if (!File.Exists(SessionFile))
            {
                return null;
            }
            return (string)JObject.Parse(File.ReadAllText(SessionFile))["uid"];
        }

        public void SaveSession(string uid)
        {
            StandInData.WriteAllText(SessionFile, new JObject { ["uid"] = uid }.ToString());
        }

        public static void SetPassword(LocalAccount account, string password)
        {
            account.passwordSalt = NewUid();
            account.passwordHash = Hash(account.passwordSalt, password);
            if (!account.providers.Contains(EmailAuthProvider.ProviderId))
            {
                account.providers.Add(EmailAuthProvider.ProviderId);
            }
        }

        public static bool CheckPassword(LocalAccount account, string password)
        {
            return account.passwordHash != null && account.passwordHash == Hash(account.passwordSalt, password ?? "");
        }

        private static string Hash(string salt, string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + ":" + password)));
            }
        }

        private static string NewUid()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 28);
        }

        /// <summary>Reads the claims of a JWT-shaped token (header.payload.signature), or null.</summary>
        public static JObject ReadTokenClaims(string token)
        {
            string[] parts = token?.Split('.');
            if (parts == null || parts.Length < 2)
            {
                return null;
            }
            try
            {
                string payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Writes an unsigned JWT-shaped token with the given claims.</summary>
        public static string WriteToken(JObject claims)
        {
            string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Encode("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Encode(claims.ToString(Formatting.None)) + ".";
        }
    }
}
