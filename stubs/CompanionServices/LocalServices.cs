// Stands in for the companion's two outside HTTP services on this machine: the published sheet's
// gviz query export (read by GoogleSheetSource) and the analytics collect endpoint (AnalyticsClient).
// The sheet is a tab-separated file (first column the key, one row "LANGUAGE CODE" naming the
// language of each column); a query's "where A = '...' or A starts with '...'" is applied to it.
// Every event posted to the collect endpoint is recorded, in memory and, when given, as one JSON
// line per event in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace CompanionServices
{
    public sealed class ReceivedEvent
    {
        public ReceivedEvent(string project, string environment, string name, string json)
        {
            Project = project;
            Environment = environment;
            Name = name;
            Json = json;
        }

        public string Project { get; }
        public string Environment { get; }
        public string Name { get; }
        /// <summary>The whole posted body.</summary>
        public string Json { get; }
    }

    public sealed class LocalServices : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _sheetFile;
        private readonly string _eventsFile;
        private readonly List<ReceivedEvent> _events = new List<ReceivedEvent>();
        private readonly Thread _thread;

        public LocalServices(string sheetFile, string eventsFile = null, int port = 0)
        {
            _sheetFile = sheetFile;
            _eventsFile = eventsFile;
            Port = port > 0 ? port : FreePort();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "companion-services" };
            _thread.Start();
        }

        public int Port { get; }

        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        /// <summary>What the companion's LocalizationSheetBaseUrl setting takes; the sheet id follows it.</summary>
        public string SheetBaseUrl => BaseUrl + "sheets/";

        /// <summary>What the companion's AnalyticsCollectUrl setting takes ({0} project, {1} environment).</summary>
        public string CollectUrl => BaseUrl + "collect/{0}/{1}";

        /// <summary>When set, the sheet answers every request with this status (429: over its rate limit).</summary>
        public int? SheetStatus { get; set; }

        public int SheetRequests { get; private set; }

        public IReadOnlyList<ReceivedEvent> Events
        {
            get { lock (_events) return _events.ToList(); }
        }

        /// <summary>Waits until an event with this name has arrived.</summary>
        public ReceivedEvent WaitForEvent(string name, TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            lock (_events)
            {
                while (true)
                {
                    var found = _events.FirstOrDefault(e => e.Name == name);
                    var left = until - DateTime.UtcNow;
                    if (found != null || left <= TimeSpan.Zero)
                        return found;
                    Monitor.Wait(_events, left);
                }
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Reply(context, 500, ex.Message, "text/plain"); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            if (segments.Length == 4 && segments[0] == "sheets" && segments[2] == "gviz" && segments[3] == "tq")
            {
                SheetRequests++;
                if (SheetStatus != null)
                    Reply(context, SheetStatus.Value, "", "text/plain");
                else
                    Reply(context, 200, Sheet(context.Request.QueryString["tq"] ?? ""), "application/javascript");
            }
            else if (segments.Length == 3 && segments[0] == "collect" && context.Request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string name;
                using (var document = JsonDocument.Parse(body))
                    name = document.RootElement.GetProperty("eventName").GetString();
                var received = new ReceivedEvent(segments[1], segments[2], name, body);
                lock (_events)
                {
                    _events.Add(received);
                    if (_eventsFile != null)
                        File.AppendAllText(_eventsFile, JsonSerializer.Serialize(received) + "\n");
                    Monitor.PulseAll(_events);
                }
                Console.WriteLine("event " + name + " for " + segments[1] + "/" + segments[2]);
                Reply(context, 204, null, null);
            }
            else
            {
                Reply(context, 404, "not found", "text/plain");
            }
        }

        /// <summary>The sheet's rows that pass the query, as a gviz response wrapped in its callback.</summary>
        private string Sheet(string query)
        {
            var rows = File.ReadAllLines(_sheetFile)
                .Where(line => line.Length > 0)
                .Select(line => line.Split('\t'))
                .Where(cells => Passes(query, cells[0].Trim()))
                .Select(cells => new { c = cells.Select(cell => cell.Length == 0 ? null : new { v = cell }).ToArray() })
                .ToArray();
            var json = JsonSerializer.Serialize(new { version = "0.6", status = "ok", table = new { rows } });
            return "/*O_o*/\ngoogle.visualization.Query.setResponse(" + json + ");";
        }

        /// <summary>Column A against "where A = 'x' or A starts with 'y'"; a query with no where passes every row.</summary>
        private static bool Passes(string query, string key)
        {
            var where = query.IndexOf(" where ", StringComparison.OrdinalIgnoreCase);
            if (where < 0)
                return true;
            foreach (var clause in query.Substring(where + 7).Split(new[] { " or " }, StringSplitOptions.None))
            {
                var parts = clause.Trim().Split(new[] { '\'' }, 3);
                if (parts.Length < 2)
                    continue;
                var op = parts[0].Trim();
                if ((op == "A =" && key == parts[1]) || (op == "A starts with" && key.StartsWith(parts[1], StringComparison.Ordinal)))
                    return true;
            }
            return false;
        }

        private static void Reply(HttpListenerContext context, int status, string body, string type)
        {
            context.Response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = type;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
            _thread.Join(TimeSpan.FromSeconds(5));
        }
    }
}
