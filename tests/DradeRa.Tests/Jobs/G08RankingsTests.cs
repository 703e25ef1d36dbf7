// G8 rankings and leaderboard: a training's board asked by the filter controller from the getLeaderboard function (a
// local server on 127.0.0.1 that the functions' URL setting points at) with the player's token, drawn row by row with
// the player's own row highlighted; without a signed-in player the board says it is not available.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G08RankingsTests
    {
        const string Page = "{\"ok\":true,\"board\":{\"boardId\":\"b\",\"level\":3},\"entries\":[" +
            "{\"position\":1,\"uid\":\"a\",\"username\":\"ana\",\"score\":900}," +
            "{\"position\":2,\"uid\":\"me\",\"username\":\"me\",\"score\":800,\"isMe\":true,\"inPage\":true}]," +
            "\"me\":{\"position\":2,\"uid\":\"me\",\"username\":\"me\",\"score\":800,\"isMe\":true,\"inPage\":true}}";

        static RankingItem Row(string name, Transform parent = null)
        {
            var item = Add<RankingItem>(name, parent);
            item.orderTMP = Add<TextMeshProUGUI>("Order", item.transform);
            item.usernameTMP = Add<TextMeshProUGUI>("Username", item.transform);
            item.scoreTMP = Add<TextMeshProUGUI>("Score", item.transform);
            Set(item, "_highlightedRankingBackground", Add<Image>("Highlight", item.transform));
            return item;
        }

        static (RankingFilterController filter, Transform content, RankingItem mine) Board()
        {
            RankingFilterController filter = null;
            Transform content = null;
            RankingItem mine = null;
            var prefab = FrameLoop.BuildAsset(() => Row("RankingRow").gameObject);
            FrameLoop.Build(() =>
            {
                filter = Add<RankingFilterController>("Leaderboard");
                filter.rankingDisplayer = Add<RankingDisplayer>("Displayer", filter.transform);
                content = new GameObject("Content").transform;
                content.SetParent(filter.rankingDisplayer.transform);
                mine = Row("MyRanking", filter.rankingDisplayer.transform);
                filter.rankingDisplayer.scrollContent = content;
                filter.rankingDisplayer.rankingItemPrefab = prefab;
                filter.rankingDisplayer.myRanking = mine;
            });
            return (filter, content, mine);
        }

        [Fact]
        public void BoardIsFetchedWithThePlayersTokenAndDrawn()
        {
            var user = StartSignedIn();
            using var functions = new LocalFunctions();
            functions.Answers["/functions/getLeaderboard"] = (200, Page);
            Environment.SetEnvironmentVariable("CLOUD_FUNCTIONS_URL", functions.Url + "/functions");
            try
            {
                var (filter, content, mine) = Board();
                Wait(filter.Show(new TrainingTitle(), 3));

                var (asked, authorization, _) = Assert.Single(functions.Asked);
                Assert.StartsWith("/functions/getLeaderboard?", asked);
                Assert.Contains("level=3", asked);
                Assert.Contains("period=all", asked);
                Assert.Equal(user.UserId, (string)ResultSubmissionTests.TokenClaims(authorization)["user_id"]);
                var rows = content.GetComponentsInChildren<RankingItem>();
                Assert.Equal(new[] { "ana", "me" }, rows.Select(r => r.usernameTMP.text));
                Assert.Equal(new[] { "1.", "2." }, rows.Select(r => r.orderTMP.text));
                Assert.True(((Image)typeof(RankingItem).GetField("_highlightedRankingBackground", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(rows[1])).enabled);
                Assert.False(mine.gameObject.activeSelf); // the player's entry is on the page
            }
            finally { Environment.SetEnvironmentVariable("CLOUD_FUNCTIONS_URL", null); }
        }

        [Fact]
        public void WithoutASignedInPlayerTheBoardIsNotAvailable()
        {
            Start();
            Firebase.Auth.FirebaseAuth.DefaultInstance.SignOut();
            var (filter, content, _) = Board();
            Wait(filter.Show(new TrainingTitle(), 1));
            var rows = content.GetComponentsInChildren<RankingItem>();
            Assert.Single(rows);
            Assert.Equal(LocalizationManager.instance.GetLocalizedValue("COMMON.RANKING_NOT_AVAILABLE"), rows[0].usernameTMP.text);
        }
    }
}
