// The MOBA drills as the game plays them: auto-attacks go through the actors' attack prefabs (a ranged one is a
// projectile that flies to its target and hits it there), a skill shot stops on its first hit, and in the default (normal)
// cast mode a cast key shows the ability's indicators and the select click casts it; the settings' quick-cast toggle
// hands the key over to quick cast.
using System.Text.RegularExpressions;
using Xunit;
using static DradeRa.Tests.HostFlowTests;

namespace DradeRa.Tests.Jobs
{
    public class MobaDrillsTests
    {
        [Fact]
        public void RangedAttacksTravelToTheirTargetAndSkillShotsStopOnTheirFirstHit()
        {
            InDataFolder(data =>
            {
                // AIM_LAST_HIT (premium: the operator's copy marks it free): the champion last-hits the lane minions with its
                // auto-attacks and throws its Q at the dummies.
                string output = RunHost("--training", "AIM_LAST_HIT", "--data", data, "--operator", OperatorCopy(data, new[] { "AIM_LAST_HIT" }));
                Match attack = Regex.Match(output, @"auto-attack: Ezreal's RangedAttack projectile launched at frame \d+ toward \S+ [\d.]+ away at 2000, hit it at frame \d+ \((\d+) frames later\)");
                Assert.True(attack.Success && int.Parse(attack.Groups[1].Value) > 0, "no travelling attack: " + HostLine(output, "auto-attack"));
                Match shot = Regex.Match(output, @"skill shot: Ezreal's Q hit \S+ and stopped there \(1 hit, maxHitsToDestroy 1\): it travelled ([\d.]+) of its ([\d.]+) range");
                Assert.True(shot.Success && float.Parse(shot.Groups[1].Value) < float.Parse(shot.Groups[2].Value), "the Q did not stop on its hit: " + HostLine(output, "skill shot"));
            });
        }

        [Fact]
        public void NormalCastShowsTheIndicatorOnTheKeyAndCastsOnTheClick()
        {
            InDataFolder(data =>
            {
                string output = RunHost("--training", "SKILLSHOOTER", "--data", data, "--visit", "smartcast");
                Assert.Equal("[host] normal cast: Q pressed, EzrealQ not cast (casts 0), its indicators shown: PreCastIndicatorVector, PreCastIndicatorRange",
                             HostLine(output, "normal cast: Q pressed"));
                Assert.Equal("[host] normal cast: select click (Mouse0), EzrealQ cast (casts 1, on cooldown True), indicators hidden True",
                             HostLine(output, "normal cast: select click (Mouse0), EzrealQ"));
                Assert.Contains("Q quick cast True (key map: True", HostLine(output, "settings: Q quick cast True"));
                Assert.Equal("[host] settings saved: Q quick cast True", HostLine(output, "settings saved"));
            });
        }
    }
}
