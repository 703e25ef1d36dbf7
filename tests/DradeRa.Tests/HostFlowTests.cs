// The game's start as the host example runs it (002_DradeRa/Host): a first run registers a local account, chooses a
// username, finds a premium-locked training locked and plays AIM_WARM_UP to its results screen; a second run with the
// same data folder signs in automatically with the saved XP; a MOBA microgame's AI and a brain training are played to
// their results. Each run is the host's own entry in a load context of its
// own, so that it starts as a new process would (the game's and the stand-ins' statics are fresh) and leaves the other
// tests' stand-in state alone.
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DradeRa.Tests
{
    public class HostFlowTests
    {
        [Fact]
        public void FirstRunPlaysAimWarmUpAndSecondRunSignsInWithItsXp()
        {
            InDataFolder(data =>
            {
                HostRun first = HostRun.Start("--training", "AIM_WARM_UP", "--data", data);
                Assert.Equal(0, first.ExitCode);
                Assert.True(first.RegisterPanelShown, "no register panel on the first run");
                Assert.Equal("Player One", first.User("username"));
                int xp = (int)first.User("xp");
                Assert.True(xp > 0, "no XP saved");
                // The results screen showed a score and the XP gained.
                Assert.True(int.TryParse(first.ResultsScore, out int score) && score > 0, "no score on the results screen: " + first.ResultsScore);
                Assert.Equal($"+{xp}xp", first.ResultsXpGained);
                // The premium-locked training (billing answers unpaid) stayed locked: its Play showed the premium popup and
                // the only training that ran was AIM_WARM_UP.
                Assert.True(first.PremiumPopupShown, "no premium popup");
                Assert.Equal(new[] { "AimWarmUpManager" }, first.TrainingsStarted);

                HostRun second = HostRun.Start("--data", data);
                Assert.Equal(0, second.ExitCode);
                Assert.False(second.RegisterPanelShown, "the second run asked to register again");
                Assert.Equal("Player One", second.User("username"));
                Assert.Equal(xp, second.XpAtMainMenu);
            });
        }

        [Fact]
        public void MobaMicrogameAiCastersAreDodgedToTheResults()
        {
            InDataFolder(data =>
            {
                // SKILL_DODGE's casters chase the champion on the NavMesh and cast their skill shot; the score is the share
                // of shots the scripted player dodged, so it stays 0 unless the AI casts and the dodges are counted.
                HostRun run = HostRun.Start("--training", "SKILL_DODGE", "--data", data);
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(new[] { "DodgeMicrogameManager" }, run.TrainingsStarted);
                Assert.True(int.TryParse(run.ResultsScore, out int score) && score > 0, "no dodges scored: " + run.ResultsScore);
            });
        }

        [Fact]
        public void ComplexReactionHandsItsReactionTimesToTheResults()
        {
            InDataFolder(data =>
            {
                // The reaction test's score is its mean reaction time in milliseconds, read from the times the manager
                // measured; without them the results screen can't be shown and the run doesn't get back to the menu.
                HostRun run = HostRun.Start("--training", "COMPLEX_REACTION", "--data", data);
                Assert.Equal(0, run.ExitCode);
                Assert.True(int.TryParse(run.ResultsScore, out int milliseconds) && milliseconds > 0, "no reaction time: " + run.ResultsScore);
                // The score ring is titled as a reaction time (the key, as the host's language files don't carry it).
                Assert.Equal("RESULT.REACTTIME", run.ResultsScoreTitle);
            });
        }

        [Fact]
        public void OffensiveKitingClicksReachItsSpheres()
        {
            InDataFolder(data =>
            {
                // A sphere is hit only through the manager's key map dispatching the click to the sphere under the cursor;
                // without hits the score stays 0.
                HostRun run = HostRun.Start("--training", "OFFENSIVE_KITTING", "--data", data);
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(new[] { "OFFENSIVE_KITTINGWarmupManager" }, run.TrainingsStarted);
                Assert.True(int.TryParse(run.ResultsScore, out int score) && score > 0, "no sphere hit: " + run.ResultsScore);
            });
        }

        [Fact]
        public void SmiteMicrogameRoundsEndOnTheMonstersDeathToTheResults()
        {
            InDataFolder(data =>
            {
                // SMITE_MICROGAME is premium in the committed operator file: this test's own copy marks it free. Each round
                // ends when the monster's death animation ends; the score is the share of rounds the smite took the kill.
                HostRun run = HostRun.Start("--training", "SMITE_MICROGAME", "--data", data, "--operator", OperatorCopy(data, new[] { "SMITE_MICROGAME" }));
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(new[] { "SmiteMicrogameManager" }, run.TrainingsStarted);
                Assert.True(int.TryParse(run.ResultsScore, out int score) && score > 0, "no smite scored: " + run.ResultsScore);
            });
        }

        [Fact]
        public void PeelingMicrogameShieldsTheWanderingAllyToTheResults()
        {
            InDataFolder(data =>
            {
                // PEELING_MICROGAME is premium in the committed operator file: this test's own copy marks it free. Its
                // definition gives the player the support champion whose E shields the ally that wanders the bot lane
                // while casters chase it; the timer ends the drill with its results.
                HostRun run = HostRun.Start("--training", "PEELING_MICROGAME", "--data", data, "--operator", OperatorCopy(data, new[] { "PEELING_MICROGAME" }));
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(new[] { "PeelingMicrogameManager" }, run.TrainingsStarted);
                Assert.True(int.TryParse(run.ResultsScore, out int score) && score > 0, "no peeling score: " + run.ResultsScore);
            });
        }

        [Fact]
        public void BrainTrainingRunsItsModulesToTheResults()
        {
            InDataFolder(data =>
            {
                // SHOOTVIVAL_V2's training mode names a brain: the brain prefab runs instead of the Shootvival manager, its
                // player module creates the champion, and the brain's result (scored by its score strategy) reaches the
                // results screen. The runner finds its result classes by name among the loaded assemblies, so this run is
                // the host's own process.
                string output = RunHost("--training", "SHOOTVIVAL_V2", "--data", data);
                Assert.Contains("PlayerTModule: Player initialized", output);
                Match results = Regex.Match(output, @"results screen: SHOOTVIVAL LVL 1, score (\d+)");
                Assert.True(results.Success && int.Parse(results.Groups[1].Value) > 0, "no brain result scored");
            });
        }

        /// <summary>Runs the host as its own process (as the README's start command does) and gives its output; it must
        /// end well.</summary>
        internal static string RunHost(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            using Process host = Process.Start(start);
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.True(host.ExitCode == 0, "the host failed: " + string.Join("\n", output.Split('\n').Where(l => l.StartsWith("[host]")).TakeLast(5)));
            return output;
        }

        /// <summary>The host's line that starts with the given text (after "[host] ").</summary>
        internal static string HostLine(string output, string start) =>
            output.Split('\n').Select(l => l.TrimEnd('\r')).LastOrDefault(l => l.StartsWith("[host] " + start)) ?? "";
        [Fact]
        public void CombinedLaneDrillsPlayToTheirResultsWhenTheOperatorMarksThemFree()
        {
            // The combined drills are premium in the committed operator file; the operator's copy marks them free. Each plays
            // its lane's waves (under its tower, with the dodge casters or the aim dummies) to its results screen. The aim
            // drills let the player target minions only, while their minions may also target the tower. AIM_LAST_HIT and
            // AIM_TOWER_HIT score the share of dead minions that the player last-hit.
            var drills = new Dictionary<string, string>
            {
                ["DODGE_LAST_HIT"] = "DodgeLastHitManager", ["DODGE_TOWER_HIT"] = "DodgeTowerHitManager",
                ["AIM_LAST_HIT"] = "AimTowerHitManager", ["AIM_TOWER_HIT"] = "AimTowerHitManager",
                ["AIM_DODGE_LASTHIT"] = "AimDodgeLastHitManager", ["AIM_DODGE_TOWERHIT"] = "AimDodgeTowerHitManager",
            };
            foreach (KeyValuePair<string, string> drill in drills)
                InDataFolder(data =>
                {
                    string playerTargets = null;
                    HostRun run = HostRun.Start(r =>
                    {
                        if (r.Find(drill.Value) == null) return;
                        object player = r.Type("DradeRa", "ActorsTargetValidation").GetField("Player").GetValue(null);
                        playerTargets = player.GetType().GetMethod("GetActorValidation").Invoke(player, null).ToString();
                    }, "--training", drill.Key, "--data", data, "--operator", OperatorCopy(data, drills.Keys));
                    Assert.Equal(0, run.ExitCode);
                    Assert.Equal(new[] { drill.Value }, run.TrainingsStarted);
                    Assert.True(run.ResultsScore != null, drill.Key + " showed no results screen");
                    if (drill.Key.StartsWith("AIM_")) Assert.Equal("Minion", playerTargets);
                    if (drill.Value == "AimTowerHitManager") Assert.True(int.Parse(run.ResultsScore) > 0, drill.Key + " scored none of its last hits");
                });
        }

        /// <summary>A copy of the host's operator file in the data folder, with the given trainings marked free.</summary>
        internal static string OperatorCopy(string data, IEnumerable<string> free)
        {
            var setup = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "OperatorSetup.json")));
            foreach (string key in free)
                setup["TrainingsUG_Live/26.11.2/Status/" + key] = new Newtonsoft.Json.Linq.JObject { ["enabled"] = true, ["free"] = true };
            Directory.CreateDirectory(data);
            string copy = Path.Combine(data, "operator.json");
            File.WriteAllText(copy, setup.ToString());
            return copy;
        }

        [Fact]
        public void KitingMicrogameMarkedFreeByTheOperatorPlaysItsWavesToTheResults()
        {
            InDataFolder(data =>
            {
                // KITING_0 is premium in the committed operator file: the operator marks it free in a copy of its own. Waves
                // of melee AI champions walk at the champion; the score needs the scripted kiter's timed attacks and falls
                // with each hit taken, so it stays 0 unless the AI attacks, dies and the next wave comes.
                HostRun run = HostRun.Start("--training", "KITING_0", "--data", data, "--operator", OperatorCopy(data, new[] { "KITING_0" }));
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(new[] { "KitingMicrogameManager" }, run.TrainingsStarted);
                Assert.True(int.TryParse(run.ResultsScore, out int score) && score > 0, "no kiting scored: " + run.ResultsScore);
            });
        }

        [Fact]
        public void KitingDodgeCastersCastLaterEachWaveByTheLevelsIncrement()
        {
            InDataFolder(data =>
            {
                // KITING_DODGE's level gives a cast window of 2 to 3 seconds; the operator's copy adds 0.5 a wave, so each
                // wave's caster waits 0.5 longer than the last one's.
                JObject setup = JObject.Parse(File.ReadAllText(OperatorCopy(data, new[] { "KITING_DODGE" })));
                JToken level = setup["TrainingsUG_Live/26.11.2/Trainings/KITING_DODGE/Training/1"];
                level["minTimeToCastIncremental"] = level["maxTimeToCastIncremental"] = 0.5;
                File.WriteAllText(Path.Combine(data, "operator.json"), setup.ToString());
                var windows = new SortedDictionary<int, string>();
                HostRun run = HostRun.Start(r =>
                {
                    object spawner = r.Find("KitingDodgeSpawner"), caster = r.Find("ChasingCasterAI");
                    if (spawner != null && caster != null)
                        windows[(int)HostRun.Field(spawner, "currentWave")] = $"{HostRun.Field(caster, "_minTimeToCast")}-{HostRun.Field(caster, "_maxTimeToCast")}";
                }, "--training", "KITING_DODGE", "--data", data, "--operator", Path.Combine(data, "operator.json"));
                Assert.Equal(0, run.ExitCode);
                Assert.Equal("0:2-3 1:2.5-3.5 2:3-4", string.Join(" ", windows.Select(w => $"{w.Key}:{w.Value}")));
            });
        }

        [Fact]
        public void DodgeWarmUpsInvisibleSphereFadesOutForItsInvisibleTimeThenShows()
        {
            InDataFolder(data =>
            {
                // DODGE_WARM's level gives the invisible sphere 0.5 seconds unseen, then 1 second seen: it fades out over
                // its first half second and is back in full view from 0.9 to 1.4 seconds.
                var firstSeen = new Dictionary<object, float>();
                float earliestLowest = 1f, latestHighest = -1f;
                HostRun run = HostRun.Start(r =>
                {
                    float time = (float)r.Type("UnityEngine", "UnityEngine.Time").GetProperty("time").GetValue(null);
                    foreach (object sphere in r.FindAll("DodgeCooldownInvisEnemy"))
                    {
                        float age = time - (firstSeen.TryGetValue(sphere, out float seen) ? seen : firstSeen[sphere] = time);
                        object color = HostRun.Field(HostRun.Field(sphere, "_rend"), "color");
                        float alpha = (float)color.GetType().GetField("a").GetValue(color);
                        if (age < 0.45f) earliestLowest = Math.Min(earliestLowest, alpha);
                        if (age > 0.9f && age < 1.4f) latestHighest = Math.Max(latestHighest, alpha);
                    }
                }, "--training", "DODGE_WARM", "--data", data);
                Assert.Equal(0, run.ExitCode);
                Assert.True(earliestLowest < 0.1f && latestHighest > 0.9f, $"lowest alpha in the first 0.45 s {earliestLowest}, highest from 0.9 to 1.4 s {latestHighest}");
            });
        }

        [Fact]
        public void AutoSpacingMarkedFreeByTheOperatorPlaysItsWavesToTheResults()
        {
            InDataFolder(data =>
            {
                // AUTO_SPACING is premium in the committed operator file: the operator marks it free in a copy of its own.
                // Each wave a ranged AI champion chases and evades the champion, which attacks it; the next wave (and the
                // results after the last) comes only when the enemy's death animation ends with its event. Each wave's range
                // circle starts with the colour for where the champion stands, never a blank one.
                var startColors = new HashSet<string>();
                HostRun run = HostRun.Start(r =>
                {
                    foreach (object range in r.FindAll("RangeDisplay"))
                        if (HostRun.Field(range, "_colorSetter") is object setter && setter.GetType().Name == "WaterfallRangeDisplayColor")
                            startColors.Add(HostRun.Field(setter, "targetColor").ToString());
                }, "--training", "AUTO_SPACING", "--data", data, "--operator", OperatorCopy(data, new[] { "AUTO_SPACING" }));
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(new[] { "AutoSpacingMicrogameManager" }, run.TrainingsStarted);
                Assert.True(int.TryParse(run.ResultsScore, out int score) && score > 0, "no spacing scored: " + run.ResultsScore);
                Assert.Equal(new[] { "RGBA(1.000, 1.000, 1.000, 0.500)" }, startColors);
            });
        }

        [Fact]
        public void LaningMicrogameMarkedFreeByTheOperatorChargesItsGoldPenalties()
        {
            InDataFolder(data =>
            {
                // LAINING_MICROGAME is premium in the committed operator file: the operator marks it free in a copy of its own.
                // Gold is the score: last hits and hits on the AI Caitlyn earn it, a hit taken, a missed skill shot and time
                // outside the lane zone cost it, so the total falls at times; the enemy's misses are those of Caitlyn's Q.
                int gold = 0, falls = 0;
                var caitlynMisses = new Counter();
                object result = null, enemy = null;
                HostRun run = HostRun.Start(r =>
                {
                    object manager = r.Find("LainingPhaseMicrogameManager");
                    if (manager == null) return;
                    int now = (int)HostRun.Field(manager, "_currentGold");
                    if (now < gold) falls++;
                    gold = now;
                    result = HostRun.Field(manager, "_resultData");
                    if (enemy != null || (enemy = HostRun.Field(manager, "_enemyAI")) == null) return;
                    object q = ((System.Collections.IEnumerable)HostRun.Field(HostRun.Field(enemy, "SpellCasterManager"), "castingSlots")).Cast<object>()
                        .Select(s => s == null ? null : HostRun.Field(s, "BaseCasteable")).First(c => c != null);
                    EventInfo missed = q.GetType().GetEvent("OnAbilityMissedEvent");
                    missed.AddEventHandler(q, Delegate.CreateDelegate(missed.EventHandlerType, caitlynMisses, nameof(Counter.Add)));
                }, "--training", "LAINING_MICROGAME", "--data", data, "--operator", OperatorCopy(data, new[] { "LAINING_MICROGAME" }));
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(new[] { "LainingPhaseMicrogameManager" }, run.TrainingsStarted);
                Assert.True(falls > 0, $"the gold never fell (score {run.ResultsScore}, hits taken {HostRun.Field(result, "GotHit")})");
                Assert.Equal(caitlynMisses.Count, (int)HostRun.Field(HostRun.Field(result, "EnemyResultsAim"), "abilityMisses"));
            });
        }

        /// <summary>Counts the calls of a game event it is added to.</summary>
        sealed class Counter
        {
            public int Count;
            public void Add() => Count++;
        }

        /// <summary>Runs a test with a data folder of its own for the host's stand-ins, removed afterwards.</summary>
        internal static void InDataFolder(Action<string> test)
        {
            string data = Path.Combine(Path.GetTempPath(), "dradera-host-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                test(data);
            }
            finally
            {
                if (Directory.Exists(data)) Directory.Delete(data, true);
            }
        }

        /// <summary>One run of the host's Program.Main, and what the game held during and after it.</summary>
        internal sealed class HostRun : AssemblyLoadContext
        {
            /// <summary>Called each frame with the run (a test's own calls into the running game).</summary>
            Action<HostRun> _onFrame;
            public int ExitCode;
            public string ResultsScore, ResultsScoreTitle, ResultsXpGained;
            public bool RegisterPanelShown, PremiumPopupShown;
            public int? XpAtMainMenu;
            public readonly List<string> TrainingsStarted = new List<string>();
            Assembly _game, _engine;

            HostRun() : base("host run") { }

            // The host and the game with its stand-ins are loaded anew from the test's folder; the framework is shared.
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) && name.Name != typeof(HostRun).Assembly.GetName().Name ? LoadFromAssemblyPath(path) : null;
            }

            public static HostRun Start(params string[] args) => Start(null, args);

            public static HostRun Start(Action<HostRun> onFrame, params string[] args)
            {
                var run = new HostRun { _onFrame = onFrame };
                Assembly host = run.LoadFromAssemblyName(new AssemblyName("Host"));
                run._game = run.LoadFromAssemblyName(new AssemblyName("DradeRa"));
                run._engine = run.LoadFromAssemblyName(new AssemblyName("UnityEngine"));
                // The host points the stand-ins at its data folder through the environment: the other tests' folders
                // are put back afterwards.
                string[] variables = { "FIREBASE_STANDIN_DATA", "UNITY_STANDIN_DATA" };
                string[] saved = variables.Select(Environment.GetEnvironmentVariable).ToArray();
                SynchronizationContext context = SynchronizationContext.Current;
                EventInfo engineUpdate = run._engine.GetType("UnityEngine.FrameLoop").GetEvent("EngineUpdate");
                Action<float> watch = run.Watch;
                engineUpdate.AddEventHandler(null, watch);
                try
                {
                    run.ExitCode = (int)host.GetType("DradeRaHost.Program").GetMethod("Main").Invoke(null, new object[] { args });
                }
                finally
                {
                    engineUpdate.RemoveEventHandler(null, watch);
                    SynchronizationContext.SetSynchronizationContext(context);
                    for (int i = 0; i < variables.Length; i++) Environment.SetEnvironmentVariable(variables[i], saved[i]);
                }
                return run;
            }

            /// <summary>A field of the signed-in player's profile (PlayerDB.userData).</summary>
            public object User(string field)
            {
                object user = _game.GetType("PlayerDB").GetField("userData").GetValue(null);
                Assert.NotNull(user);
                return user.GetType().GetField(field).GetValue(user);
            }

            /// <summary>Each frame: the register panel, the premium popup, the training that runs, the player's XP when the
            /// main menu first opens, the results screen's texts.</summary>
            void Watch(float deltaTime)
            {
                _onFrame?.Invoke(this);
                RegisterPanelShown |= Find("RegisterUserPanel") != null;
                object popups = Find("PopupsManager");
                object popup = popups == null ? null : Field(popups, "currentPopup");
                // The paywall: the premium one, or the free-trial one for a trial-eligible player.
                PremiumPopupShown |= popup != null && !popup.Equals(null) && _game.GetType("PaywallPopup").IsInstanceOfType(popup);
                object training = Find("TrainingParent");
                if (training != null && !TrainingsStarted.Contains(training.GetType().Name)) TrainingsStarted.Add(training.GetType().Name);
                if (XpAtMainMenu == null && Find("MainManager") != null && _game.GetType("PlayerDB").GetField("userData").GetValue(null) != null)
                    XpAtMainMenu = (int)User("xp");
                object results = Find("ResultsCanvas");
                if (results == null) return;
                object shown = Field(results, "trainingResultsDisplayer");
                ResultsScore = Text(Field(Field(shown, "resultsScoreDisplayer"), "_scoreValueText"));
                ResultsScoreTitle = Text(Field(Field(shown, "resultsScoreDisplayer"), "_scoreTitleText"));
                ResultsXpGained = Text(Field(Field(shown, "resultsXpDisplayer"), "_xpGainedText"));
            }

            /// <summary>A type of the run's own game or stand-ins (assembly name, type name).</summary>
            public Type Type(string assembly, string type) => LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type, true);

            public object Find(string type)
            {
                Type t = _game.GetType(type);
                MethodInfo find = _engine.GetType("UnityEngine.Object").GetMethods()
                    .First(m => m.Name == "FindObjectOfType" && !m.IsGenericMethod && m.GetParameters().Length == 1);
                object found = find.Invoke(null, new object[] { t });
                // A destroyed object compares equal to null in Unity's sense.
                return found != null && !found.Equals(null) ? found : null;
            }

            /// <summary>Every live object of a game type.</summary>
            public Array FindAll(string type) => (Array)_engine.GetType("UnityEngine.Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) })
                .Invoke(null, new object[] { _game.GetType(type) });

            public static object Field(object target, string name)
            {
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (f != null) return f.GetValue(target);
                    PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (p != null) return p.GetValue(target);
                }
                throw new MissingFieldException(target.GetType().Name, name);
            }

            static string Text(object tmp) => (string)tmp.GetType().GetProperty("text").GetValue(tmp);
        }
    }
}
