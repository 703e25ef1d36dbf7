// A finished training's result sent by PlayerDB.SaveResults to the backend's submitResult function, here the results
// backend stand-in (stubs/ResultsBackend) on 127.0.0.1 that the functions' URL setting points at.
using Newtonsoft.Json.Linq;
using ResultsBackend;
using UnityEngine;

public class ResultSubmissionTests : IAsyncLifetime
{
    /// <summary>The environment variable that points CloudFunctionsBackend at another server.</summary>
    const string FunctionsUrlSetting = "CLOUD_FUNCTIONS_URL";

    readonly string _folder = Path.Combine(Path.GetTempPath(), "dradera-results-" + Guid.NewGuid().ToString("N"));
    ResultsServer _backend;

    public async Task InitializeAsync()
    {
        StartBackend();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        StandIns.LoadTrainingDefinitions();
        PlayerDB.userData = UserData.CreateDefaultUserData(await StandIns.SignInNewAccount());
        await PlayerDB.SaveUserData();
    }

    public Task DisposeAsync()
    {
        Environment.SetEnvironmentVariable(FunctionsUrlSetting, null);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        _backend?.Dispose();
        Directory.Delete(_folder, true);
        return Task.CompletedTask;
    }

    void StartBackend()
    {
        _backend = new ResultsServer(_folder);
        Environment.SetEnvironmentVariable(FunctionsUrlSetting, _backend.Url);
    }

    static ResultWU0Data Result(int score) => new ResultWU0Data
    {
        trainingTitle = new TrainingTitle(TrainingKey.WU0),
        level = 4,
        score = score,
        trainingTime = 60,
        Timestamp = DateTimeOffset.UtcNow,
    };

    /// <summary>The scores the backend keeps, in the order they arrived.</summary>
    List<int> ScoresKept() => JArray.Parse(File.ReadAllText(Path.Combine(_folder, "results.json"))).Select(r => (int)r["score"]).ToList();

    [Fact]
    public async Task SavedResultIsKeptAndRankedForThePlayer()
    {
        ResultWU0Data first = Result(812);
        Assert.True(await PlayerDB.SaveResults(first));
        Assert.Equal(-1, first.previousBestScore);
        Assert.Equal(1, PlayerDB.LastResultSubmitResponse.ranking.position);

        ResultWU0Data second = Result(640);
        await PlayerDB.SaveResults(second);
        Assert.Equal(812, second.previousBestScore);
        Assert.Equal(2, PlayerDB.LastResultSubmitResponse.totals.trainings);

        LeaderBoardPage board = await LeaderBoardClient.GetAsync(TrainingKey.WU0, 4);
        LeaderBoardEntry mine = Assert.Single(board.entries);
        Assert.Equal((PlayerDB.PLAYER_KEY, 812, true), (mine.uid, mine.score, mine.isMe));
    }

    [Fact]
    public async Task UnsentResultsAreQueuedAndSentInOrderBeforeTheNext()
    {
        _backend.Dispose();
        await PlayerDB.SaveResults(Result(1));
        StartBackend();
        Application.internetReachability = NetworkReachability.NotReachable;
        await PlayerDB.SaveResults(Result(2));

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        await PlayerDB.SaveResults(Result(3));

        Assert.Equal(new List<int> { 1, 2, 3 }, ScoresKept());
    }

    [Fact]
    public async Task MalformedQueuedResultIsDroppedNotRetried()
    {
        ResultSubmitQueue.Enqueue("old", "WU0", 0, "{\"trainingKey\":\"WU0\",\"score\":1}", "no network");

        await PlayerDB.SaveResults(Result(2));
        await PlayerDB.SaveResults(Result(3));

        Assert.Equal(new List<int> { 2, 3 }, ScoresKept());
    }
}
