/*
 * A ScriptableObject asset, loaded by the login code from the Resources path URLs/ServerURLs, that
 * holds an email-sending HTTP endpoint and a WebSocket endpoint, each in a local and a server
 * variant. The UseServer flag picks which variant both properties return.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/URLs", fileName = "ServerURLs")]
public class ServerUrls : ScriptableObject
{
    [SerializeField] private bool UseServer;
    [SerializeField] private string _signInEmailLocalUrl = "http://203.0.113.10:3001/api/unity/sendLoginEmail";
    [SerializeField] private string _signInEmailServerUrl = "http://203.0.113.10:3001/api/unity/sendLoginEmail";

    
    [SerializeField] private string _webSocketLocalPort = "ws://203.0.113.10:3001";
    [SerializeField] private string _webSocketServerPort = "ws://203.0.113.10:3001";

    
    public string SignInEmail        => UseServer ? _signInEmailServerUrl : _signInEmailLocalUrl;
    public string WebSocketPort      => UseServer ? _webSocketServerPort : _webSocketLocalPort;
}
