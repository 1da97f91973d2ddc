/*
 * Drives the plugin through Game.GuiPass and checks the exact line GUI.Box prints for the panel,
 * or an empty output while the loading screen is up.
 */
using System.IO;
using PerfectRandom.Sulfur.Core.UI;
using Xunit;

namespace MeleeExpansion.Tests
{
    // One test a job, through the plugin as BepInEx and the example load it.
    public class PluginTests
    {
        [Fact]
        public void LoadedPluginKeepsItsLoggerAndDrawsAtTheCfgFilesAnchorAndOffsets()
        {
            Game.Start(1920, 1080, 1f);
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText("BepInEx/config/MeleeExpansion.cfg", "[Dash HUD]\n# a comment\nAnchor = TopLeft\nOffsetX = 10.5\nOffsetY = -20\n");
            try
            {
                Plugin.Log = null;
                // TopLeft at scale 1 puts x at 34 + 10.5 = 44.5, expected as 44, so positions are
                // floored. A negative OffsetY moves down, giving y = 34 + 20 = 54.
                Assert.Equal("GUI.Box (x:44.00, y:54.00, width:200.00, height:60.00) \"Dash\"\n", Game.GuiPass());
                Assert.NotNull(Plugin.Log);
            }
            finally
            {
                Directory.Delete("BepInEx", true);
            }
        }

        [Fact]
        public void GuiPassDrawsThePanelAtTheGameHudScaleAndPadding()
        {
            Game.Start(2560, 1440, 1.3333f, 100f);
            Assert.Equal("GUI.Box (x:2114.00, y:1314.00, width:266.66, height:80.00) \"Dash\"\n", Game.GuiPass());
        }

        [Fact]
        public void GuiPassDrawsNothingWhileTheLoadingScreenIsShown()
        {
            Game.Start(1920, 1080, 1f, overlay: UIState.Shown);
            Assert.Equal("", Game.GuiPass());
        }
    }
}
