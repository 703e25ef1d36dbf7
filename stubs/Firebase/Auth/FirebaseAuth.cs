// Stand-in for the Firebase Auth SDK: a local sign-in service over the accounts in the stand-in's folder
// (create with e-mail and password, sign in with e-mail, Google or custom token, sign out, the current user, state changes).
// Errors are FirebaseException with an AuthError code; the tasks complete before they are returned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    public sealed class FirebaseAuth
    {
        private static FirebaseAuth _defaultInstance;

        private readonly LocalAccounts _accounts = new LocalAccounts();
        private readonly List<EventHandler> _stateChanged = new List<EventHandler>();
        private FirebaseUser _currentUser;

        private FirebaseAuth()
        {
            string uid = _accounts.LoadSession();
            LocalAccount account = uid == null ? null : _accounts.FindByUid(uid);
            _currentUser = account == null ? null : new FirebaseUser(this, account);
        }

        public static FirebaseAuth DefaultInstance => _defaultInstance ?? (_defaultInstance = new FirebaseAuth());

        public FirebaseUser CurrentUser => _currentUser;

        /// <summary>
        /// Raised when a user signs in or out; a handler that is added also gets one call for the session restored at
        /// start. Calls come later on the main thread (see MainThread), not from inside the call that caused them.
        /// </summary>
        public event EventHandler StateChanged
        {
            add
            {
                lock (_stateChanged)
                {
                    _stateChanged.Add(value);
                }
                MainThread.Post(() => CallIfSubscribed(value));
            }
            remove
            {
                lock (_stateChanged)
                {
                    _stateChanged.Remove(value);
                }
            }
        }

        public Task<IEnumerable<string>> FetchProvidersForEmailAsync(string email)
        {
            LocalAccount account = _accounts.FindByEmail(email);
            IEnumerable<string> providers = account == null ? new List<string>() : account.providers.ToList();
            return Task.FromResult(providers);
        }

        public Task<AuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            AuthError error = CheckEmailAndPassword(email, password);
            if (error == AuthError.None && _accounts.FindByEmail(email) != null)
            {
                error = AuthError.EmailAlreadyInUse;
            }
            if (error == AuthError.None && password.Length < 6)
            {
                error = AuthError.WeakPassword;
            }
            if (error != AuthError.None)
            {
                return Fail<AuthResult>(error);
            }

            LocalAccount account = _accounts.Create(null, email.Trim());
            LocalAccounts.SetPassword(account, password);
            return Task.FromResult(new AuthResult(SignIn(account)));
        }

        public Task<AuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            AuthError error = CheckEmailAndPassword(email, password);
            LocalAccount account = error == AuthError.None ? _accounts.FindByEmail(email) : null;
            if (error == AuthError.None && account == null)
            {
                error = AuthError.UserNotFound;
            }
            if (error == AuthError.None && !LocalAccounts.CheckPassword(account, password))
            {
                error = AuthError.WrongPassword;
            }
            if (error != AuthError.None)
            {
                return Fail<AuthResult>(error);
            }
            return Task.FromResult(new AuthResult(SignIn(account)));
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential == null || !credential.IsValid())
            {
                return Fail<FirebaseUser>(AuthError.InvalidCredential);
            }
            if (credential.Provider == EmailAuthProvider.ProviderId)
            {
                Task<AuthResult> signIn = SignInWithEmailAndPasswordAsync(credential.Email, credential.Password);
                return signIn.IsFaulted ? Task.FromException<FirebaseUser>(signIn.Exception.InnerException) : Task.FromResult(signIn.Result.User);
            }

            GoogleIdentity identity = GoogleIdentity.From(credential);
            LocalAccount account = _accounts.FindByGoogleSubject(identity.Subject);
            if (account == null)
            {
                if (identity.Email != null && _accounts.FindByEmail(identity.Email) != null)
                {
                    return Fail<FirebaseUser>(AuthError.AccountExistsWithDifferentCredentials);
                }
                account = _accounts.Create(null, identity.Email);
                account.googleSubject = identity.Subject;
                account.emailVerified = identity.Email != null;
                account.providers.Add(GoogleAuthProvider.ProviderId);
            }
            return Task.FromResult(SignIn(account));
        }

        public Task<AuthResult> SignInWithCustomTokenAsync(string token)
        {
            string uid = (string)LocalAccounts.ReadTokenClaims(token)?["uid"];
            if (string.IsNullOrEmpty(uid))
            {
                return Fail<AuthResult>(AuthError.InvalidCustomToken);
            }
            LocalAccount account = _accounts.FindByUid(uid) ?? _accounts.Create(uid, null);
            return Task.FromResult(new AuthResult(SignIn(account)));
        }

        /// <summary>Sends no mail: the stand-in logs the request, and fails for an unknown user.</summary>
        public Task SendPasswordResetEmailAsync(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return Fail<bool>(AuthError.MissingEmail);
            }
            if (_accounts.FindByEmail(email) == null)
            {
                return Fail<bool>(AuthError.UserNotFound);
            }
            Console.WriteLine($"[firebase-auth stand-in] password reset e-mail for {email} (not sent)");
            return Task.CompletedTask;
        }

        public void SignOut()
        {
            if (_currentUser == null)
            {
                return;
            }
            _currentUser = null;
            _accounts.SaveSession(null);
            RaiseStateChanged();
        }

        internal LocalAccounts Accounts => _accounts;

        internal FirebaseUser SignIn(LocalAccount account)
        {
            _accounts.Save();
            _currentUser = new FirebaseUser(this, account);
            _accounts.SaveSession(account.uid);
            RaiseStateChanged();
            return _currentUser;
        }

        internal static Task<T> Fail<T>(AuthError error)
        {
            return Task.FromException<T>(new FirebaseException((int)error, Message(error)));
        }

        private static AuthError CheckEmailAndPassword(string email, string password)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return AuthError.MissingEmail;
            }
            if (string.IsNullOrEmpty(password))
            {
                return AuthError.MissingPassword;
            }
            string trimmed = email.Trim();
            int at = trimmed.IndexOf('@');
            if (at <= 0 || at == trimmed.Length - 1 || trimmed.Contains(" "))
            {
                return AuthError.InvalidEmail;
            }
            return AuthError.None;
        }

        private static string Message(AuthError error)
        {
            switch (error)
            {
                case AuthError.WrongPassword: return "The password is invalid or the user does not have a password.";
                case AuthError.UserNotFound: return "There is no user record corresponding to this identifier.";
                case AuthError.EmailAlreadyInUse: return "The email address is already in use by another account.";
                case AuthError.WeakPassword: return "The password must be 6 characters long or more.";
                case AuthError.InvalidEmail: return "The email address is badly formatted.";
                case AuthError.MissingEmail: return "An email address must be provided.";
                case AuthError.MissingPassword: return "A password must be provided.";
                case AuthError.AccountExistsWithDifferentCredentials: return "An account already exists with the same email address but different sign-in credentials.";
                case AuthError.CredentialAlreadyInUse: return "This credential is already associated with a different user account.";
                default: return error.ToString();
            }
        }

        private void RaiseStateChanged()
        {
            EventHandler[] handlers;
            lock (_stateChanged)
            {
                handlers = _stateChanged.ToArray();
            }
            foreach (EventHandler handler in handlers)
            {
                MainThread.Post(() => CallIfSubscribed(handler));
            }
        }

        private void CallIfSubscribed(EventHandler handler)
        {
            bool subscribed;
            lock (_stateChanged)
            {
                subscribed = _stateChanged.Contains(handler);
            }
            if (subscribed)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>The Google account a credential stands for: the id token's "sub" and "email" claims, or the token itself.</summary>
        internal sealed class GoogleIdentity
        {
            public string Subject;
            public string Email;

            public static GoogleIdentity From(Credential credential)
            {
                JObject claims = LocalAccounts.ReadTokenClaims(credential.IdToken);
                return new GoogleIdentity
                {
                    Subject = (string)claims?["sub"] ?? credential.IdToken ?? credential.AccessToken,
                    Email = (string)claims?["email"],
                };
            }
        }
    }
}
