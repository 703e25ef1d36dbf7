using Xunit;

namespace DradeRa.Tests.Jobs
{
    /// <summary>The designer tools from the start. An ordinary account gets no debug panels; once the operator
    /// grants the account permission 99, F9+F11 shows the main menu's debug panels, and in the brain training F2 opens the
    /// tools hub, whose designer console loads the training's level documents and uploads an edit that the next load reads.</summary>
    [Collection("Game")]
    public class DesignerConsoleTests
    {
        [Fact]
        public void The_designer_tools_open_for_a_granted_account_and_stay_closed_for_an_ordinary_one()
        {
            string data = Scene.Fresh();
            Assert.Contains("debug panels: closed for permission 0 (F9+F11 shows nothing)", VideoGuidesTests.Host(data, "--visit", "debug"));

            string granted = VideoGuidesTests.Host(data, "--grant-permission", "99", "--visit", "debug,designer");
            Assert.Contains("operator: granted permission 99 to player@example.com", granted);
            Assert.Contains("debug panels: F9+F11 shows the overlay (alpha 0.9)", granted);
            Assert.Contains("debug panel Routines: open True", granted);
            Assert.Contains("debug panel Routines: open False", granted);
            Assert.Contains("| Designer console |", granted);
            Assert.Contains("designer console: ✓  Uploaded 2 fields", granted);
            Assert.Contains("designer console: the next load reads level 1's maxSpawnRadius 6: True", granted);
        }
    }
}
