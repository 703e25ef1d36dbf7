using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Fetches video URLs from a backend endpoint.
/// The endpoint must accept a GET request with a "guideId" query parameter
/// and return a JSON object matching the VideoPacket shape.
/// </summary>
public class BackendVideoSource : VideoGuideSource
{
    [SerializeField]
    private string _endpointUrl;

    /// <summary>
    /// Returns null when the endpoint is unset, the request fails, or no url comes back. Callers
    /// treat null as failure.
    /// </summary>
    public override async Task<VideoPacket> GetPacket(string guideId)
    {
        if (string.IsNullOrEmpty(_endpointUrl))
        {
            Debug.LogError(">>> BackendVideoSource: _endpointUrl is not set.");
            return null;
        }

        // The id is escaped so reserved characters survive in the query string.
        string requestUrl = $"{_endpointUrl}?guideId={UnityWebRequest.EscapeURL(guideId)}";
        using UnityWebRequest request = UnityWebRequest.Get(requestUrl);

        UnityWebRequestAsyncOperation operation = request.SendWebRequest();
        // Yielding between checks keeps the main thread running while the request is in flight.
        while (!operation.isDone)
        {
            await Task.Yield();
        }

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($">>> BackendVideoSource: HTTP request failed — {request.error}\nResponse: {request.downloadHandler?.text}");
            return null;
        }

        // JsonUtility leaves fields absent from the JSON at their defaults, so a body without
        // "url" is caught by the check below.
        VideoPacket packet = JsonUtility.FromJson<VideoPacket>(request.downloadHandler.text);
        if (packet == null || string.IsNullOrEmpty(packet.url))
        {
            Debug.LogError($">>> BackendVideoSource: Response did not contain a valid VideoPacket for \'{guideId}\'. Raw response:\n{request.downloadHandler.text}");
            return null;
        }

        return packet;
    }
}
