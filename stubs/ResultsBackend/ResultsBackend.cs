// Stand-in for the game's results backend, which can't be had: its two cloud functions on 127.0.0.1, as the game's
// ResultSubmitClient and LeaderBoardClient call them (CLOUD_FUNCTIONS_URL points the game here).
// POST submitResult keeps each result that a signed-in player sends (the bearer id token is checked as far as the
// Firebase Auth stand-in can tell: its claims, its expiry, and a local account with its user id) and answers where the
// player ranks, their previous best, their streak of days and their number of results.
// GET getLeaderboard answers a board from the kept results: the training, level and levelling version asked, the
// period (all, month, week) and champion when given, each player's best ranked by score, the page asked (cursor, limit,
// around=me), and the caller's own entry marked. Usernames are read from the players' profiles in the Firestore
// stand-in. The results are kept in results.json in the folder given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Firebase.Auth;
using Firebase.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ResultsBackend
{
    public sealed class ResultsServer : IDisposable
    {
        static readonly string[] Required = { "trainingResultID", "trainingKey", "level", "score", "timestamp", "levelingVersion" };

        sealed class Result
        {
            public string id, uid, username, trainingKey, levelingVersion, championKey;
            public int level, score;
            public long timestamp;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly string _file;
        readonly List<Result> _results;

        /// <summary>Serves on a free port of 127.0.0.1, keeping the results in the folder.</summary>
        public ResultsServer(string folder)
        {
            Directory.CreateDirectory(folder);
            _file = Path.Combine(folder, "results.json");
            _results = File.Exists(_file) ? JsonConvert.DeserializeObject<List<Result>>(File.ReadAllText(_file)) : new List<Result>();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/functions";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _ = Serve();
        }

        /// <summary>The functions' base URL, for CLOUD_FUNCTIONS_URL.</summary>
        public string Url { get; }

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
            int status = 200;
            object answer;
            try
            {
                string uid = Caller(context.Request.Headers["Authorization"]);
                string function = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
                if (uid == null) (status, answer) = (401, Error("unauthenticated"));
                else if (function == "submitResult" && context.Request.HttpMethod == "POST")
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    (status, answer) = Submit(uid, body);
                }
                else if (function == "getLeaderboard") answer = Board(uid, context.Request.QueryString);
                else (status, answer) = (404, Error("not_found"));
            }
            catch (Exception e) { (status, answer) = (500, Error(e.Message)); }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static object Error(string code) => new { error = code };

        /// <summary>The user id of an unexpired id token whose user is a local account, or null.</summary>
        static string Caller(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Bearer ")) return null;
            JObject claims = LocalAccounts.ReadTokenClaims(authorization.Substring("Bearer ".Length));
            string uid = (string)claims?["user_id"] ?? (string)claims?["sub"];
            bool live = claims?["exp"] != null && (long)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return live && uid != null && new LocalAccounts().FindByUid(uid) != null ? uid : null;
        }

        (int, object) Submit(string uid, string body)
        {
            JObject sent;
            try { sent = JObject.Parse(body); }
            catch (JsonException) { return (400, Error("invalid_payload")); }
            if (Required.Any(f => sent[f] == null || sent[f].Type == JTokenType.Null)) return (400, Error("invalid_payload"));
            var result = new Result
            {
                id = (string)sent["trainingResultID"], uid = uid, username = Username(uid),
                trainingKey = (string)sent["trainingKey"], level = (int)sent["level"], levelingVersion = (string)sent["levelingVersion"],
                score = (int)sent["score"], timestamp = (long)sent["timestamp"], championKey = (string)sent["championKey"],
            };
            lock (_results)
            {
                bool duplicate = _results.Any(r => r.id == result.id);
                int previousBest = Best(result, uid)?.score ?? -1;
                if (!duplicate)
                {
                    _results.Add(result);
                    File.WriteAllText(_file + ".tmp", JsonConvert.SerializeObject(_results, Formatting.Indented));
                    File.Copy(_file + ".tmp", _file, true);
                    File.Delete(_file + ".tmp");
                }
                List<Result> ranked = Ranked(r => Same(r, result));
                int index = ranked.FindIndex(r => r.uid == uid);
                var days = new HashSet<DateTime>(_results.Where(r => r.uid == uid).Select(r => Day(r.timestamp)));
                int streak = 0;
                for (DateTime day = Day(DateTimeOffset.UtcNow.ToUnixTimeSeconds()); days.Contains(day); day = day.AddDays(-1)) streak++;
                return (200, new
                {
                    duplicate,
                    ranking = new { position = index < 0 ? (int?)null : index + 1, previousBestScore = previousBest },
                    streak = new { currentDays = streak },
                    totals = new { trainings = _results.Count(r => r.uid == uid) },
                });
            }
        }

        static DateTime Day(long timestamp) => DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime.Date;

        static bool Same(Result r, Result board) => r.trainingKey == board.trainingKey && r.level == board.level && r.levelingVersion == board.levelingVersion;

        Result Best(Result board, string uid) => _results.Where(r => r.uid == uid && Same(r, board)).OrderByDescending(r => r.score).FirstOrDefault();

        /// <summary>Each player's best of the results that count, highest score first (the earlier first on a tie).</summary>
        List<Result> Ranked(Func<Result, bool> counts) => _results.Where(counts).GroupBy(r => r.uid)
            .Select(g => g.OrderByDescending(r => r.score).ThenBy(r => r.timestamp).First())
            .OrderByDescending(r => r.score).ThenBy(r => r.timestamp).ToList();

        static string Username(string uid)
        {
            Dictionary<string, object> profile = FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(uid).GetSnapshotAsync().Result.ToDictionary();
            return profile != null && profile.TryGetValue("username", out object name) ? name as string : null;
        }

        object Board(string uid, System.Collections.Specialized.NameValueCollection query)
        {
            var board = new Result { trainingKey = query["trainingKey"], level = int.Parse(query["level"] ?? "1"), levelingVersion = query["levelingVersion"] ?? "" };
            string period = query["period"] ?? "all", champion = query["champion"];
            DateTime today = DateTime.UtcNow.Date;
            DateTime since = period == "month" ? new DateTime(today.Year, today.Month, 1)
                : period == "week" ? today.AddDays(-(((int)today.DayOfWeek + 6) % 7)) : DateTime.MinValue;
            int limit = Math.Max(1, Math.Min(50, int.Parse(query["limit"] ?? "50")));
            List<Result> ranked;
            lock (_results)
                ranked = Ranked(r => Same(r, board) && Day(r.timestamp) >= since && (champion == null || r.championKey == champion));
            int mine = ranked.FindIndex(r => r.uid == uid);
            int start = query["cursor"] != null ? int.Parse(query["cursor"])
                : query["around"] == "me" && mine >= 0 ? Math.Max(0, mine - limit / 2) : 0;
            object Entry(int i) => new
            {
                position = i + 1, uid = ranked[i].uid, username = ranked[i].username ?? Username(ranked[i].uid), score = ranked[i].score,
                championKey = ranked[i].championKey, ts = DateTimeOffset.FromUnixTimeSeconds(ranked[i].timestamp),
                isMe = i == mine, inPage = i >= start && i < start + limit,
            };
            return new
            {
                ok = true,
                board = new
                {
                    boardId = $"{board.trainingKey}_{board.level}_{board.levelingVersion}_{period}_{champion ?? "all"}",
                    trainingKey = board.trainingKey, level = board.level, period = new { kind = period, key = since == DateTime.MinValue ? "all" : since.ToString("yyyy-MM-dd") },
                },
                entries = Enumerable.Range(start, Math.Max(0, Math.Min(limit, ranked.Count - start))).Select(Entry).ToList(),
                me = mine < 0 ? null : Entry(mine),
                nextCursor = start + limit < ranked.Count ? (start + limit).ToString() : null,
                prevCursor = start > 0 ? Math.Max(0, start - limit).ToString() : null,
            };
        }
    }
}
