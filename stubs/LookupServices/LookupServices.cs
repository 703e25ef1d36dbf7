// Stand-in for two outside services the game calls, which can't be had, on 127.0.0.1:
// - the game account lookup behind RiotAPIFunctions.RiotAPIServer.AccountLookupUrl: GET /accounts/{gameName}/{tagLine}
//   answers the account's puuid, game name and tag line from the directory of accounts it keeps (name#tag -> puuid,
//   matched without regard to case), and 404 for a name it does not hold;
// - the IP lookup behind UserIp.LookupUrl: GET /ip answers the caller's address with the country and region code that
//   its mapping of addresses gives it (404 for an address it does not hold); every answer carries the Date header,
//   which TimestampIp reads from a HEAD request.
// Both come from one JSON file: {"accounts": {"name#tag": "puuid"}, "addresses": {"127.0.0.1": {"country_code": "ES",
// "region_code": "MD"}}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LookupServices
{
    public sealed class LookupServer : IDisposable
    {
        sealed class Data
        {
            public Dictionary<string, string> accounts = new Dictionary<string, string>();
            public Dictionary<string, Dictionary<string, string>> addresses = new Dictionary<string, Dictionary<string, string>>();
        }

        readonly HttpListener _listener = new HttpListener();
        readonly Data _data;

        /// <summary>Serves on a free port of 127.0.0.1 the accounts and addresses of the file.</summary>
        public LookupServer(string file)
        {
            _data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(file));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            AccountLookupUrl = $"http://127.0.0.1:{port}/accounts/{{gameName}}/{{tagLine}}";
            IpLookupUrl = $"http://127.0.0.1:{port}/ip";
            _ = Serve();
        }

        /// <summary>The account lookup's address, with the "{gameName}" and "{tagLine}" the game fills in.</summary>
        public string AccountLookupUrl { get; }

        public string IpLookupUrl { get; }

        public void Dispose() => _listener.Close();

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            object answer = null;
            if (path.Length == 3 && path[0] == "accounts")
            {
                var account = _data.accounts.FirstOrDefault(a => string.Equals(a.Key, path[1] + "#" + path[2], StringComparison.OrdinalIgnoreCase));
                if (account.Key != null) answer = new { puuid = account.Value, gameName = account.Key.Split('#')[0], tagLine = account.Key.Split('#')[1] };
            }
            else if (path.Length == 1 && path[0] == "ip")
            {
                string address = context.Request.RemoteEndPoint.Address.ToString();
                if (_data.addresses.TryGetValue(address, out Dictionary<string, string> place))
                    answer = new { ip = address, country_code = place["country_code"], region_code = place["region_code"] };
            }
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
            context.Response.ContentType = "application/json";
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer ?? new { error = "not_found" }));
            if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
