/*
 * Turns a login outcome into one immutable object that the login panels pass around. The outcome
 * arrives either as an explicit result code with a message or as an exception. The exception
 * constructor pulls a Firebase error out of plain, aggregated or wrapped exceptions and maps its
 * auth error code to a result, while the other constructor takes the code as given and logs it.
 * GetLocalizedErrorMessageBasedOnResult then turns the stored result into user-facing text through
 * a key table and LocalizationManager, falling back to a default key.
 */
using System.Collections.Generic;
using Firebase;
using Firebase.Auth;
using UnityEngine;

public class LoginOperationResult
{
    /// <summary>
    /// Fallback localization key for any result without its own entry in ErrorMessageKeys; for
    /// Unknown the raw message is appended after its text.
    /// </summary>
    private const string DEFAULT_ERROR_MESSAGE_KEY = "LOGIN.ERROR_DEFAULT";
    
    /// <summary>
    /// Maps result codes to localization keys. OK, Explicit, Unknown, Error_UsernameAssign and
    /// Error_Connexion have no entry and are handled by the switch in
    /// GetLocalizedErrorMessageBasedOnResult. The table is checked first, so adding one of those
    /// codes here overrides the switch.
    /// </summary>
    private static readonly Dictionary<OperationResult, string> ErrorMessageKeys = new()
    {
        { OperationResult.Error_Credentials, "LOGIN.ERROR_CREDENTIALS" },
        { OperationResult.Error_UserCreation, "LOGIN.ERROR_USER_CREATION" },
        { OperationResult.Error_LogInEmailNotSendProperly, "LOGIN.ERROR_SENDING_LOGIN_EMAIL" },
        { OperationResult.Error_TooManyRequests, "LOGIN.ERROR_TOO_MANY_REQUESTS" },
        { OperationResult.Error_LoginCancelled, "LOGIN.ERROR_CANCELLED" },
        { OperationResult.Error_UserNotExists, "LOGIN.ERROR_USER_NOT_EXISTS" },
        { OperationResult.Error_EmailAlreadyInUse, "LOGIN.ERROR_REGISTER_EMAIL_REPEATED" },
        { OperationResult.Error_ReferralNotExists, "LOGIN.REFERRAL_CODE.NOT_EXISTS" },
        { OperationResult.Error_ReferralAssign, "LOGIN.REFERRAL_CODE.ERROR_ASSIGN" },
        { OperationResult.Error_ReferralConnection, "LOGIN.REFERRAL_CODE.ERROR_CONNECTION" },
        { OperationResult.Error_GoogleAccessDenied, "LOGIN.GOOGLE_DENIED" },
        { OperationResult.Error_GoogleLinkRequired, "LOGIN.GOOGLE_LINK_REQUIRED" },
        { OperationResult.Error_EmailEmpty, "LOGIN.ERROR_EMAIL_EMPTY" },
        { OperationResult.Error_PasswordEmpty, "LOGIN.ERROR_PASSWORD_EMPTY" },
        { OperationResult.Error_EmailAndPasswordEmpty, "LOGIN.ERROR_EMAIL_PASSWORD_FIELDS_EMPTY" },
        { OperationResult.Error_EmailFormat, "LOGIN.ERROR_EMAIL_FORMAT" },
        { OperationResult.Error_PasswordNotSafe, "LOGIN.ERROR_REGISTER_PASSWORD_NOT_SAFE" },
        { OperationResult.Error_TermsNotAccepted, "LOGIN.ERROR_REGISTER_ACCEPT_TERMS" }
    };
    
    public enum OperationResult
    {
        Unknown = -1,
        OK = 0,
        /// <summary>
        /// Explicit marks a Firebase error with no dedicated mapping; its text is Firebase's own
        /// message shown as is, not a localized key.
        /// </summary>
        Explicit = 1,
        Error_Credentials = 2,
        Error_UserCreation = 3,
        Error_UsernameAssign = 4,
        Error_Connexion = 5,
        Error_LogInEmailNotSendProperly = 6,
        Error_TooManyRequests = 7,
        Error_LoginCancelled = 8,
        Error_UserNotExists = 9,
        Error_EmailAlreadyInUse = 10,
        Error_ReferralNotExists = 11,
        Error_ReferralAssign = 12,
        Error_ReferralConnection = 13,
        Error_GoogleAccessDenied = 14,
        Error_GoogleLinkRequired = 15,
        Error_EmailEmpty = 16,
        Error_PasswordEmpty = 17,
        Error_EmailAndPasswordEmpty = 18,
        Error_EmailFormat = 19,
        Error_PasswordNotSafe = 20,
        Error_TermsNotAccepted = 21
    
    };
    
    /// <summary>
    /// These readonly fields are set only in the constructors. The initializers remain in effect
    /// when the exception constructor returns early on null, giving Unknown with an empty message
    /// and no exception.
    /// </summary>
    public readonly OperationResult result = OperationResult.Unknown;
    public readonly System.Exception exception;
    private readonly string message = "";
    
    public LoginOperationResult(System.Exception exception)
    {
        if (exception == null)
        {
            Debug.LogError("Operation called with exception but exception is null");
            return;
        }
        
        this.exception = exception;

        // Looks for the Firebase error in three places, in order: the exception itself, the first
        // inner exception of a flattened AggregateException, and the direct InnerException.
        // Flatten collapses nested aggregates, so an AggregateException holding another
        // AggregateException that holds a FirebaseException still yields it.
        FirebaseException firebaseException = exception as FirebaseException;
        if (firebaseException is null)
        {
            if (exception is System.AggregateException operation)
            {
                firebaseException = operation.Flatten().InnerExceptions[0] as FirebaseException;
            }
        }
        
        // Runs only when the earlier checks found nothing, for example when a non-aggregate
        // exception wraps the Firebase error one level down; deeper wrapping is not searched.
        if (firebaseException is null)
        {
            if (exception.InnerException is FirebaseException firebaseExceptionInner)
            {
                firebaseException = firebaseExceptionInner;
            }
        }
        
        
        if (firebaseException is not null)
        {
            // Firebase reports its auth failure as an integer ErrorCode; casting it to AuthError
            // lets the switch pick a result.
            AuthError authError = (AuthError)firebaseException.ErrorCode;
            Debug.LogError(string.Format(">>>LoginOperationResult Firebase Exception Error Code: {0}", authError));

            switch (authError)
            {
                //Invalid credentials every time
                case AuthError.InvalidCredential:
                // All five auth errors collapse to the same result, so the user sees one message
                // whether the password is wrong, the account is unknown or a field is missing.
                case AuthError.WrongPassword:
                case AuthError.UserNotFound:
                case AuthError.MissingEmail:
                case AuthError.MissingPassword:
                    result = OperationResult.Error_Credentials;
                    message = "Wrong credentials";
                    break;
                
                case AuthError.TooManyRequests:
                    result = OperationResult.Error_TooManyRequests;
                    message = "Too Many requests";
                    break;
                
                case AuthError.EmailAlreadyInUse:
                    result = OperationResult.Error_EmailAlreadyInUse;
                    message = "This email is already used by another account";
                    break;
                
                // Any other auth error becomes Explicit and keeps Firebase's message, which is
                // later shown without localization.
                default:
                    result = OperationResult.Explicit;
                    message = firebaseException.Message;
                    break;
            }
        }
        else
        {
            // No Firebase error was found. The raw message is kept so the Unknown text can show it
            // after the default localized message, and the full exception is logged.
            message = exception.Message;
            result = OperationResult.Unknown;
            Debug.Log(">>>LoginOperationResult with Exception and Unknown reason. Exception message: " + message + ". Logging exception next:");
            Debug.LogException(exception);
        }
    }

    public LoginOperationResult(OperationResult result, string message)
    {
        this.result = result;
        this.message = message;

        // Only OK logs as information; every other code, including Explicit and Unknown, is logged
        // as an error as soon as it is constructed.
        if (this.result == OperationResult.OK)
        {
            Debug.Log($">>>{nameof(LoginOperationResult)}: LoginOperationResult successful: Message: {message}");
        }
        else
        {
            Debug.LogError($">>>{nameof(LoginOperationResult)}: Error generated of type: {result}. Error message: {message}");
        }
    }

    /// <summary>
    /// Returns the localized error message for the result type. Explicit results return the exception message,
    /// unknown results return the default localized message followed by the exception message.
    /// </summary>
    /// <returns>Returns the error message to show to the user.</returns>
    public string GetLocalizedErrorMessageBasedOnResult()
    {
        // The key table wins over the switch below. Example: Error_TermsNotAccepted finds
        // LOGIN.ERROR_REGISTER_ACCEPT_TERMS here and returns its localized text.
        if (ErrorMessageKeys.TryGetValue(result, out string localizedKey))
        {
            return LocalizationManager.instance.GetLocalizedValue(localizedKey);
        }
        
        switch (result)
        {
            case OperationResult.Unknown:
                // Example: an unrecognised exception with message "Timeout" yields the default
                // localized text, a newline, then "Error Message: Timeout".
                return LocalizationManager.instance.GetLocalizedValue(DEFAULT_ERROR_MESSAGE_KEY) + "\nError Message: " + message;
            
            case OperationResult.Explicit:
                return message;
            
            default:
                // Reached by OK, Error_UsernameAssign and Error_Connexion, which all get the
                // default localized text without the raw message.
                return LocalizationManager.instance.GetLocalizedValue(DEFAULT_ERROR_MESSAGE_KEY);
        }
    }
}
