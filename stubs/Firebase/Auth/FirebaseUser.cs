// Stand-in for the Firebase Auth SDK's user: a local account, with its metadata, re-authentication, password change,
// Google linking and an unsigned JWT-shaped id token (claims sub, user_id, email, iat, exp).
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    public sealed class FirebaseUser
    {
        private readonly FirebaseAuth _auth;
        private LocalAccount _account;

        internal FirebaseUser(FirebaseAuth auth, LocalAccount account)
        {
            _auth = auth;
            _account = account;
        }

        public string UserId => _account.uid;
        public string Email => _account.email;
        public bool IsEmailVerified => _account.emailVerified;
        public UserMetadata Metadata => new UserMetadata(_account.creationTimestamp);

        public Task<string> TokenAsync(bool forceRefresh)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return Task.FromResult(LocalAccounts.WriteToken(new JObject
            {
                ["sub"] = UserId,
                ["user_id"] = UserId,
                ["email"] = Email,
                ["email_verified"] = IsEmailVerified,
                ["iat"] = now,
                ["exp"] = now + 3600,
            }));
        }

        /// <summary>Re-reads the account from the stand-in's folder (e.g. after the host marked the e-mail verified).</summary>
        public Task ReloadAsync()
        {
            var fresh = new LocalAccounts().FindByUid(UserId);
            if (fresh == null)
            {
                return FirebaseAuth.Fail<bool>(AuthError.UserNotFound);
            }
            _account.emailVerified = fresh.emailVerified;
            return Task.CompletedTask;
        }

        public Task ReauthenticateAsync(Credential credential)
        {
            if (credential == null || !credential.IsValid())
            {
                return FirebaseAuth.Fail<bool>(AuthError.InvalidCredential);
            }
            if (credential.Provider == EmailAuthProvider.ProviderId)
            {
                if (!string.Equals(credential.Email, Email, StringComparison.OrdinalIgnoreCase))
                {
                    return FirebaseAuth.Fail<bool>(AuthError.UserNotFound);
                }
                if (!LocalAccounts.CheckPassword(_account, credential.Password))
                {
                    return FirebaseAuth.Fail<bool>(AuthError.WrongPassword);
                }
            }
            else if (FirebaseAuth.GoogleIdentity.From(credential).Subject != _account.googleSubject)
            {
                return FirebaseAuth.Fail<bool>(AuthError.InvalidCredential);
            }
            return Task.CompletedTask;
        }

        public Task UpdatePasswordAsync(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return FirebaseAuth.Fail<bool>(AuthError.MissingPassword);
            }
            if (password.Length < 6)
            {
                return FirebaseAuth.Fail<bool>(AuthError.WeakPassword);
            }
            LocalAccounts.SetPassword(_account, password);
            _auth.Accounts.Save();
            return Task.CompletedTask;
        }

        public Task<AuthResult> LinkWithCredentialAsync(Credential credential)
        {
            if (credential == null || !credential.IsValid())
            {
                return FirebaseAuth.Fail<AuthResult>(AuthError.InvalidCredential);
            }
            if (credential.Provider == EmailAuthProvider.ProviderId)
            {
                if (_account.providers.Contains(EmailAuthProvider.ProviderId))
                {
                    return FirebaseAuth.Fail<AuthResult>(AuthError.CredentialAlreadyInUse);
                }
                LocalAccounts.SetPassword(_account, credential.Password);
            }
            else
            {
                string subject = FirebaseAuth.GoogleIdentity.From(credential).Subject;
                LocalAccount owner = _auth.Accounts.FindByGoogleSubject(subject);
                if (owner != null && owner.uid != UserId)
                {
                    return FirebaseAuth.Fail<AuthResult>(AuthError.CredentialAlreadyInUse);
                }
                _account.googleSubject = subject;
                if (!_account.providers.Contains(GoogleAuthProvider.ProviderId))
                {
                    _account.providers.Add(GoogleAuthProvider.ProviderId);
                }
            }
            _auth.Accounts.Save();
            return Task.FromResult(new AuthResult(this));
        }
    }

    public sealed class UserMetadata
    {
        internal UserMetadata(ulong creationTimestamp)
        {
            CreationTimestamp = creationTimestamp;
        }

        /// <summary>Milliseconds since the Unix epoch.</summary>
        public ulong CreationTimestamp { get; }
    }

    public sealed class AuthResult
    {
        internal AuthResult(FirebaseUser user)
        {
            User = user;
        }

        public FirebaseUser User { get; }
    }
}
