// A finished training's result sent by PlayerDB.SaveResults to the backend's submitResult function, here a local
// server on 127.0.0.1 that the functions' URL setting points at.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ResultSubmissionTests : IAsyncLifetime
{
    /// <summary>The environment variable that points CloudFunctionsBackend at another server.</summary>
    const string FunctionsUrlSetting = "CLOUD_FUNCTIONS_URL";

    const string Stored = "{\"duplicate\":false,\"ranking\":{\"position\":3,\"previousBestScore\":640},\"streak\":{\"currentDays\":2},\"totals\":{\"trainings\":5}}";

    readonly HttpListener _listener = new HttpListener();
    readonly Queue<(int status, string body)> _answers = new Queue<(int, string)>();
    readonly List<(string path, string authorization, JObject body)> _received = new List<(string, string, JObject)>();
    Task _serving;

    public async Task InitializeAsync()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _serving = Serve();
        Environment.SetEnvironmentVariable(FunctionsUrlSetting, $"http://127.0.0.1:{port}/functions");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        StandIns.LoadTrainingDefinitions();
        PlayerDB.userData = UserData.CreateDefaultUserData(await StandIns.SignInNewAccount());
        await PlayerDB.SaveUserData();
    }

    public async Task DisposeAsync()
    {
        Environment.SetEnvironmentVariable(FunctionsUrlSetting, null);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        _listener.Stop();
        _listener.Close();
        await Task.WhenAny(_serving, Task.Delay(1000));
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                JObject body = JObject.Parse(await reader.ReadToEndAsync());
                (int status, string answer) = (200, Stored);
                lock (_received)
                {
                    _received.Add((context.Request.Url.AbsolutePath, context.Request.Headers["Authorization"], body));
                    if (_answers.Count > 0) (status, answer) = _answers.Dequeue();
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }
    }

    static ResultWU0Data Result(int score) => new ResultWU0Data
    {
        trainingTitle = new TrainingTitle(TrainingKey.WU0),
        level = 4,
        score = score,
        trainingTime = 60,
        Timestamp = DateTimeOffset.UtcNow,
    };

    /// <summary>The claims of the bearer token, read as the function reads the player's id token.</summary>
    internal static JObject TokenClaims(string authorization)
    {
        Assert.StartsWith("Bearer ", authorization);
        string payload = authorization.Substring("Bearer ".Length).Split('.')[1].Replace('-', '+').Replace('_', '/');
        return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))));
    }

    List<int> ScoresReceived()
    {
        lock (_received) return _received.Select(request => (int)request.body["score"]).ToList();
    }

    [Fact]
    public async Task SavedResultIsPostedWithItsFieldsAndTheReplyIsKept()
    {
        ResultWU0Data result = Result(812);

        Assert.True(await PlayerDB.SaveResults(result));

        var (path, authorization, body) = Assert.Single(_received);
        Assert.Equal("/functions/submitResult", path);
        Assert.Equal(PlayerDB.PLAYER_KEY, (string)TokenClaims(authorization)["user_id"]);
        Assert.Equal(result.TrainingResultID, (string)body["trainingResultID"]);
        Assert.Equal("WU0", (string)body["trainingKey"]);
        Assert.Equal(4, (int)body["level"]);
        Assert.Equal(812, (int)body["score"]);
        Assert.Equal(60, (int)body["trainingTime"]);
        Assert.Equal(result.Timestamp.ToUnixTimeSeconds(), (long)body["timestamp"]);
        Assert.Equal(640, result.previousBestScore);
        Assert.Equal(5, PlayerDB.LastResultSubmitResponse.totals.trainings);
    }

    [Fact]
    public async Task UnsentResultsAreQueuedAndSentInOrderBeforeTheNext()
    {
        _answers.Enqueue((500, "{\"error\":\"internal\"}"));
        await PlayerDB.SaveResults(Result(1));
        Application.internetReachability = NetworkReachability.NotReachable;
        await PlayerDB.SaveResults(Result(2));
        Assert.Equal(new List<int> { 1 }, ScoresReceived());

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        await PlayerDB.SaveResults(Result(3));

        Assert.Equal(new List<int> { 1, 1, 2, 3 }, ScoresReceived());
    }

    [Fact]
    public async Task MalformedResultIsDroppedNotQueued()
    {
        _answers.Enqueue((400, "{\"error\":\"invalid_payload\"}"));
        await PlayerDB.SaveResults(Result(1));

        await PlayerDB.SaveResults(Result(2));

        Assert.Equal(new List<int> { 1, 2 }, ScoresReceived());
    }

    [Fact]
    public async Task RefusedTokenIsRefreshedAndSentOnceMore()
    {
        _answers.Enqueue((401, "{\"error\":\"unauthenticated\"}"));
        ResultWU0Data result = Result(5);

        await PlayerDB.SaveResults(result);
        await PlayerDB.SaveResults(Result(6));

        Assert.Equal(new List<int> { 5, 5, 6 }, ScoresReceived());
        Assert.Equal(640, result.previousBestScore);
    }
}
