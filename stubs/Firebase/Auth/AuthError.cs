// Stand-in for the Firebase Auth SDK's error codes: the values the local sign-in service fails with (FirebaseException.ErrorCode).
namespace Firebase.Auth
{
    public enum AuthError
    {
        None = 0,
        Failure = 1,
        InvalidCustomToken = 2,
        InvalidCredential = 3,
        UserDisabled = 4,
        OperationNotAllowed = 5,
        AccountExistsWithDifferentCredentials = 6,
        EmailAlreadyInUse = 7,
        RequiresRecentLogin = 8,
        CredentialAlreadyInUse = 9,
        InvalidEmail = 10,
        WrongPassword = 11,
        TooManyRequests = 12,
        UserNotFound = 13,
        NoSignedInUser = 14,
        WeakPassword = 15,
        MissingEmail = 16,
        MissingPassword = 17
    }
}
