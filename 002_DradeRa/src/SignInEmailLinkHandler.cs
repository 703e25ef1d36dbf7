/*
 * Posts the login email as JSON to the configured email endpoint and enforces a shared 60-second
 * resend cooldown measured in Unity's Time.time. Two static fields hold the state: whether a
 * request is in flight, and the time after which the next send is allowed. That time starts at -1,
 * so the first call is ready. Callers read SendingEmail and SecondsRemainingForNextEmail to drive
 * countdown UI.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public static class SignInEmailLinkHandler
{
    private const int SECONDS_FOR_RESENDING_EMAIL = 60;

    private static bool _sendingEmail = false;
    private static float _timeToSendNextEmail = -1;
    public static float SecondsRemainingForNextEmail { get => _timeToSendNextEmail - Time.time; }

    /// <summary>
    /// Sending is allowed only once the remaining time is negative. With a deadline of 160, a call
    /// at exactly Time.time 160 gives 0 and is still refused.
    /// </summary>
    public static bool ReadyToSend { get => SecondsRemainingForNextEmail < 0 && !SendingEmail; }
    public static bool SendingEmail { get => _sendingEmail; }

    public enum SignInEmailResult { Ok, Error }

    public static async Task<LoginOperationResult> SendEmailAsync(string email)
    {
        // A refused call returns Error_TooManyRequests and changes neither the in-flight flag nor
        // the deadline.
        if (!ReadyToSend)
        {
            Debug.LogWarning("Sending email again too soon");
            return new LoginOperationResult(LoginOperationResult.OperationResult.Error_TooManyRequests,
                "Trying to send email on cooldown.");
        }
        using (new LoginTask())
        {
            _sendingEmail = true;

            var body = JsonConvert.SerializeObject(new
            {
                email = email,
            });

            using var request = new UnityWebRequest(Resources.Load<ServerUrls>("URLs/ServerURLs").SignInEmail, "POST");
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(body);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            var operation = request.SendWebRequest();

            // yield back to Unity every frame until the request completes
            while (!operation.isDone)
            {
                await Task.Yield();
            }


            // The cooldown starts when the request ends, whether it succeeded or failed, so a
            // failed send also has to wait 60 seconds before a retry.
            _sendingEmail = false;
            _timeToSendNextEmail = Time.time + SECONDS_FOR_RESENDING_EMAIL;
            if (request.result != UnityWebRequest.Result.Success)
                return new LoginOperationResult(LoginOperationResult.OperationResult.Error_LogInEmailNotSendProperly,
                    "There was a problem sending login email. Please try again later.");

            return new LoginOperationResult(LoginOperationResult.OperationResult.OK,
                "Email sent correctly.");
        }
    }
}
