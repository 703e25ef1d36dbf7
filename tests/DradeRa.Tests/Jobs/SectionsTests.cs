// The header's Tests and Coaching sections and the menu's links, as the host example reaches them (002_DradeRa/Host/
// Sections.cs, --visit tests,coaching,links): the test cards, a free one played to its results and the premium one locked
// for an unpaid player; the operator's coaching offer and its checkout at the billing stand-in, answered unpaid; the
// refer-a-friend popup and the operator's link addresses.
using System.Text.RegularExpressions;
using Xunit;
using static DradeRa.Tests.Jobs.GameSetUp;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class SectionsTests
    {
        [Fact]
        public void A_test_card_plays_to_its_results_and_the_coaching_offer_checks_out_unpaid()
        {
            string output = HostProcess.Run(TempFolder("sections-host"), new Dictionary<string, string>(), "--visit", "tests,coaching,links");

            Assert.Contains("[host] notification paths: Lobby/Tests", output);
            Assert.Contains("[host] tests tutorial done: True", output);
            Assert.Matches(@"\[host\] test cards \(subscription valid: False\): .*KEY_REACTION 'KEY REACTION' launches free.*, MOUSE_REACTION 'MOUSE REACTION' launches locked", output);
            Assert.Contains("[host] MOUSE_REACTION shown locked: lock shown, premium colour True", output);
            Assert.Contains("[host] MOUSE_REACTION clicked: training started False", output);
            Assert.Matches(@"\[host\] \w+_REACTION from the tests section: results screen \w+ REACTION, score \d+", output);

            Assert.Contains("[host] coaching offer coaching_session: 'Coaching session', price 'From €29.99', button 'Get Book', " +
                            "points: 'One hour with a coach', 'Replay review', 'Training plan'", output);
            Assert.Matches(@"\[host\] coaching checkout for coaching_1: http://127\.0\.0\.1:\d+/pay/cs_\w+ \(fallback page https://coaching\.example/book\)", output);
            Assert.Contains("[host] billing answers the coaching checkout: unpaid; subscription valid: False", output);

            Assert.Equal(2, Regex.Matches(output, @"\[host\] refer-a-friend opens https://refer\.example/friend").Count);
            Assert.Contains("[host] FeedbackButton opens https://forms.example/feedback-free", output);
            Assert.Contains("[host] ProjectAllInButton opens https://allin.example/", output);
        }
    }
}
