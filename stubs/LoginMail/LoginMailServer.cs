// Stand-in for the game's login-mail backend, which can't be had: the server that URLs/ServerURLs names, on 127.0.0.1
// (one port for both). POST .../sendLoginEmail {"email"} "mails" a one-time sign-in link to a local account of the
// Firebase Auth stand-in: no mail is sent; the link is written to <email>.txt in the folder given and printed. The
// game's connection panel opens a WebSocket on the same port and sends {"type":"register","email"}; opening the link
// (GET) pushes {"token"} to the sockets registered for that e-mail: a custom token for the account's user id, which the
// Firebase Auth stand-in's SignInWithCustomTokenAsync accepts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Auth;
using Newtonsoft.Json.Linq;

namespace LoginMail
{
    public sealed class LoginMailServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _folder;
        readonly Dictionary<string, string> _links = new Dictionary<string, string>();
        readonly List<(string email, WebSocket socket)> _waiting = new List<(string, WebSocket)>();

        /// <summary>Serves on a free port of 127.0.0.1, writing the mails to the folder.</summary>
        public LoginMailServer(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            // Off the caller's synchronization context: the game's WebSocket connects while its main thread waits.
            _ = Task.Run(Serve);
        }

        /// <summary>The server's address (http; the WebSocket is the same with ws).</summary>
        public string Url { get; }

        /// <summary>The file that the last mail to an address (its sign-in link) is written to.</summary>
        public string MailFile(string email) => Path.Combine(_folder, email.ToLowerInvariant() + ".txt");

        public void Dispose() => _listener.Close();

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                _ = context.Request.IsWebSocketRequest ? Listen(context) : Task.Run(() => Answer(context));
            }
        }

        /// <summary>A game's connection panel: its register message names the e-mail it waits a token for.</summary>
        async Task Listen(HttpListenerContext context)
        {
            WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var buffer = new byte[4096];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    JObject message = JObject.Parse(Encoding.UTF8.GetString(buffer, 0, received.Count));
                    if ((string)message["type"] == "register" && message["email"] is JToken email)
                        lock (_waiting) _waiting.Add(((string)email, socket));
                }
            }
            catch (WebSocketException) { }
            lock (_waiting) _waiting.RemoveAll(w => w.socket == socket);
        }

        void Answer(HttpListenerContext context)
        {
            int status;
            string answer;
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            try
            {
                if (path.EndsWith("/sendLoginEmail") && context.Request.HttpMethod == "POST")
                    (status, answer) = Send((string)JObject.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd())["email"]);
                else if (path.EndsWith("/emailLogin") && context.Request.HttpMethod == "GET")
                    (status, answer) = Open(context.Request.QueryString["code"]);
                else (status, answer) = (404, "not found");
            }
            catch (Exception e) { (status, answer) = (400, e.Message); }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        (int, string) Send(string email)
        {
            if (string.IsNullOrEmpty(email) || new LocalAccounts().FindByEmail(email) == null) return (404, "no account for " + email);
            string code = Guid.NewGuid().ToString("N");
            lock (_links) _links[code] = email;
            string link = $"{Url}/api/unity/emailLogin?code={code}";
            File.WriteAllText(MailFile(email), link + Environment.NewLine);
            Console.WriteLine($"[login-mail stand-in] mail to {email} (not sent; in {MailFile(email)}): sign-in link {link}");
            return (200, "sent");
        }

        /// <summary>The link opened: the sign-in token pushed to the games waiting for its e-mail; the link is used up.</summary>
        (int, string) Open(string code)
        {
            string email;
            lock (_links)
                if (code == null || !_links.TryGetValue(code, out email)) return (404, "this link was used or never sent");
            LocalAccount account = new LocalAccounts().FindByEmail(email);
            if (account == null) return (404, "no account for " + email);
            List<WebSocket> games;
            lock (_waiting) games = _waiting.Where(w => string.Equals(w.email, email, StringComparison.OrdinalIgnoreCase)).Select(w => w.socket).ToList();
            if (games.Count == 0) return (409, "no game is waiting for " + email + ": open the link while the game shows its connection panel");
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string token = LocalAccounts.WriteToken(new JObject { ["uid"] = account.uid, ["iat"] = now, ["exp"] = now + 3600 });
            byte[] message = Encoding.UTF8.GetBytes(new JObject { ["token"] = token }.ToString(Newtonsoft.Json.Formatting.None));
            foreach (WebSocket game in games)
                game.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            lock (_links) _links.Remove(code);
            Console.WriteLine($"[login-mail stand-in] link opened: sign-in token for {email} pushed to {games.Count} game(s)");
            return (200, "signed in: return to the game");
        }
    }
}
