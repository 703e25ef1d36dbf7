// Stand-in for the Firebase Auth SDK's credentials: what the e-mail and Google providers hand to the local sign-in service.
namespace Firebase.Auth
{
    public class Credential
    {
        internal Credential(string provider, string email, string password, string idToken, string accessToken)
        {
            Provider = provider;
            Email = email;
            Password = password;
            IdToken = idToken;
            AccessToken = accessToken;
        }

        internal string Provider { get; }

        internal string Email { get; }
        internal string Password { get; }
        internal string IdToken { get; }
        internal string AccessToken { get; }

        internal bool IsValid()
        {
            return Provider == EmailAuthProvider.ProviderId
                ? !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password)
                : !string.IsNullOrEmpty(IdToken) || !string.IsNullOrEmpty(AccessToken);
        }
    }

    public static class EmailAuthProvider
    {
        internal const string ProviderId = "password";

        public static Credential GetCredential(string email, string password)
        {
            return new Credential(ProviderId, email, password, null, null);
        }
    }

    public static class GoogleAuthProvider
    {
        internal const string ProviderId = "google.com";

        public static Credential GetCredential(string idToken, string accessToken)
        {
            return new Credential(ProviderId, null, null, idToken, accessToken);
        }
    }
}
