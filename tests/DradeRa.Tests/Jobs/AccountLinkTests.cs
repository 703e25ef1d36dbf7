// The profile's account link and the IP lookup at start, through the host's lookup stand-in: the account field's
// name must read name#tag and be one the account lookup holds; a known one is linked, its name and puuid saved in the
// profile.
using Xunit;
using static DradeRa.Tests.HostFlowTests;

namespace DradeRa.Tests.Jobs
{
    public class AccountLinkTests
    {
        [Fact]
        public void TheProfileLinksOnlyAKnownAccountName()
        {
            InDataFolder(data =>
            {
                string output = RunHost("--data", data, "--visit", "link");
                Assert.Equal("[host] IP lookup: country ES, region MD", HostLine(output, "IP lookup"));
                Assert.Contains("Enter your account name as name#tag.", HostLine(output, "account 'Quelo'"));
                Assert.Contains("No account found with that name.; profile saved riotUsername ''", HostLine(output, "account 'Nobody#EUW'"));
                Assert.Contains("accepted; profile saved riotUsername 'Quelo#EUW', riotPuuid 'aa2c7a96-1611-4f67-a76e-35d31a28f81f'",
                    HostLine(output, "account 'Quelo#EUW'"));
            });
        }
    }
}
