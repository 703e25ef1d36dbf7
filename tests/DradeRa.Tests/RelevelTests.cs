// Which trainings a deployment relevels (ValueComparisonSelector over the comparisons of old and new configs), and the
// relevel tables applied to the player's stored progress at login (RelevelClient on the Firestore stand-in).
using Firebase.Firestore;

public class RelevelTests
{
    public RelevelTests() => StandIns.LoadTrainingDefinitions();

    /// <summary>Ten authored levels and the infinite curve, each with a few values.</summary>
    static RelevelTrainingConfig Config(string trainingKey, Action<Dictionary<string, Dictionary<string, object>>> edit = null)
    {
        RelevelTrainingConfig config = new RelevelTrainingConfig { trainingKey = trainingKey };
        for (int level = 1; level <= 10; level++)
        {
            config.documents[level.ToString()] = new Dictionary<string, object>
            {
                ["speed"] = 2,
                ["spawn"] = new Dictionary<string, object> { ["waves"] = new List<object> { new Dictionary<string, object> { ["count"] = level } } },
            };
        }
        config.documents["infinite"] = new Dictionary<string, object> { ["growth"] = 0.3 };
        edit?.Invoke(config.documents);
        return config;
    }

    static Task<List<RelevelTraining>> Select(params (string key, RelevelTrainingConfig oldConfig, RelevelTrainingConfig newConfig)[] trainings)
    {
        RelevelDeployContext context = new RelevelDeployContext();
        foreach (var (key, oldConfig, newConfig) in trainings)
            context.comparisons[key] = new RelevelTrainingComparison(key, oldConfig, newConfig, context);
        return new ValueComparisonSelector().Select(context);
    }

    [Fact]
    public async Task TrainingIsSelectedAtTheLevelsWhoseValuesChanged()
    {
        RelevelTrainingConfig changed = Config("AIM_WARM_UP", documents =>
        {
            ((Dictionary<string, object>)((List<object>)((Dictionary<string, object>)documents["3"]["spawn"])["waves"])[0])["count"] = 30;
            documents["infinite"]["growth"] = 0.35;
        });

        List<RelevelTraining> selected = await Select(("AIM_WARM_UP", Config("AIM_WARM_UP"), changed));

        RelevelTraining training = Assert.Single(selected);
        Assert.Equal("AIM_WARM_UP", training.trainingKey);
        Assert.Equal(new List<int> { 3 }, training.changedAuthoredLevels);
        Assert.True(training.infiniteChanged);
        Assert.Equal("values changed at L3, infinite; new season at 3, infinite", training.reason);
    }

    [Fact]
    public async Task NumbersEqualInValueAreNoChange()
    {
        RelevelTrainingConfig sameValues = Config("LH", documents =>
        {
            documents["5"]["speed"] = 2.0;
            documents["6"]["speed"] = 2L;
            documents["infinite"]["growth"] = 0.1 + 0.2; // 0.30000000000000004
        });

        Assert.Empty(await Select(("LH", Config("LH"), sameValues)));
    }

    [Fact]
    public async Task TrainingsOnOneSideOnlyOrWithoutLevelsAreNotSelected()
    {
        RelevelDeployContext context = new RelevelDeployContext();
        context.comparisons["SKILLSHOOTER"] = new RelevelTrainingComparison("SKILLSHOOTER", Config("SKILLSHOOTER"), null, context);
        context.comparisons["KITING_0"] = new RelevelTrainingComparison("KITING_0", null, Config("KITING_0"), context);
        context.comparisons["MOUSE_REACTION"] = new RelevelTrainingComparison("MOUSE_REACTION", Config("MOUSE_REACTION"),
            Config("MOUSE_REACTION", documents => documents["1"]["speed"] = 3), context);

        Assert.Empty(await new ValueComparisonSelector().Select(context));
        Assert.Contains(context.log, line => line.EndsWith("SKILLSHOOTER: removed."));
        Assert.Contains(context.log, line => line.EndsWith("KITING_0: added."));
    }

    [Fact]
    public async Task RelevelTableAtLoginLowersAStoredHighestLevel()
    {
        await StandIns.SignInNewAccount();
        FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
        await db.Collection(RelevelClient.LEADERBOARD_CONFIG_COLLECTION).Document(RelevelClient.TAGS_DOCUMENT)
            .SetAsync(new Dictionary<string, object> { [RelevelClient.TAGS_FIELD] = new List<object> { "26.10.1", RelevelClient.CurrentTag } });
        await db.Collection(FirestoreTrainingsCollections.LiveCollectionWithTag(RelevelClient.CurrentTag)).Parent
            .SetAsync(new Dictionary<string, object> { ["relevel"] = new Dictionary<string, object> { ["AIM_WARM_UP"] = new Dictionary<string, object> { ["9"] = 7 } } });
        DocumentReference stored = db.Collection(FirestoreCollections.USER_STANDARD_TRAININGS_CONFIG_COLLECTION).Document("AIM_WARM_UP");
        await stored.SetAsync(new Dictionary<string, object>
        {
            ["level"] = 8, ["highestUnlockedLevel"] = 9, ["playerChampionKey"] = "", ["args"] = new Dictionary<string, object>(), ["progressionTag"] = "26.10.1",
        });

        await FirebaseTrainingConfigs.LoadAllTrainingConfigsFromFirebase();
        await RelevelClient.ApplyAtLogin();

        TrainingConfigFileSaveData progress = new TrainingConfigFileSaveData((await stored.GetSnapshotAsync()).ToDictionary());
        Assert.Equal(7, progress.highestUnlockedLevel);
        Assert.Equal(7, progress.level);
        Assert.Equal(RelevelClient.CurrentTag, progress.progressionTag);
        Assert.Equal((9, 7, RelevelClient.CurrentTag), (progress.relevelNotice.fromLevel, progress.relevelNotice.toLevel, progress.relevelNotice.tag));
    }
}
