/*
 * Tests the sizing and placement of a 200 by 60 dash HUD panel. The scale comes from the game's
 * canvas, or else from screen height over 1080. It shrinks only when the panel and its 34-unit
 * margins would not fit. The position follows the anchor, the offsets, the side padding and a
 * clamp to the screen.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace MeleeExpansion.Tests
{
    public class DashHudLayoutTests
    {
        private static DashHudPlacement Place(DashHudAnchor anchor, float offsetX = 0f, float offsetY = 0f)
        {
            return DashHudLayout.Place(200f, 60f, anchor, offsetX, offsetY);
        }

        private static (float, float) At(DashHudAnchor anchor, float offsetX = 0f, float offsetY = 0f)
        {
            Rect panel = Place(anchor, offsetX, offsetY).Panel;
            return (panel.x, panel.y);
        }

        [Fact]
        public void WithoutTheGameCanvasScaleIsScreenHeightOver1080WithOneWarning()
        {
            Game.Start(1920, 1440);
            Assert.Equal(1440f / 1080f, Place(DashHudAnchor.BottomRight).Scale);

            // A zero screen gives scale 1, left uncapped, and the panel pinned to the top-left corner.
            Screen.SetResolution(0, 0, true);
            DashHudPlacement placement = Place(DashHudAnchor.BottomRight);
            Assert.Equal(1f, placement.Scale);
            Assert.Equal(new Rect(0f, 0f, 200f, 60f), placement.Panel);

            // The lookup runs again after the refresh wait, yet only one warning is expected in
            // all the output.
            Game.WaitForRefresh();
            Place(DashHudAnchor.BottomRight);
            Assert.Single(Regex.Matches(Game.Output.ToString(), "cannot read the game's HUD scale"));
        }

        [Fact]
        public void GameCanvasScaleIsUsedAndCappedOnlyWhenThePanelWouldNotFit()
        {
            Game.Start(2560, 1440, 3f);
            Assert.Equal(3f, Place(DashHudAnchor.BottomRight).Scale);

            // 200x60 with its margins needs 268x128 reference units.
            Screen.SetResolution(640, 360, true);
            // 640 / 268 ≈ 2.39 is under both 3 and 360 / 128 ≈ 2.81, so the width caps the scale.
            Assert.Equal(640f / 268f, Place(DashHudAnchor.BottomRight).Scale);
        }

        [Fact]
        public void ADestroyedCanvasIsLookedUpAgain()
        {
            Game.Start(1920, 1080, 1.5f);
            Assert.Equal(1.5f, Place(DashHudAnchor.BottomRight).Scale);

            Game.Start(1920, 1080, 2f);
            Assert.Equal(2f, Place(DashHudAnchor.BottomRight).Scale);
        }

        [Fact]
        public void EachAnchorSitsAtItsEdgeAndAnyOtherValueAtBottomRight()
        {
            Game.Start(1920, 1080, 1f);
            // With margin 34 at scale 1: 1920 − 200 − 34 = 1686, 1080 − 60 − 34 = 986, (1920 −
            // 200) / 2 = 860 and (1080 − 60) / 2 = 510.
            Assert.Equal((1686f, 986f), At(DashHudAnchor.BottomRight));
            Assert.Equal((860f, 986f), At(DashHudAnchor.BottomCenter));
            Assert.Equal((34f, 986f), At(DashHudAnchor.BottomLeft));
            Assert.Equal((1686f, 510f), At(DashHudAnchor.MiddleRight));
            Assert.Equal((34f, 510f), At(DashHudAnchor.MiddleLeft));
            Assert.Equal((1686f, 34f), At(DashHudAnchor.TopRight));
            Assert.Equal((860f, 34f), At(DashHudAnchor.TopCenter));
            Assert.Equal((34f, 34f), At(DashHudAnchor.TopLeft));
            Assert.Equal((1686f, 986f), At((DashHudAnchor)99));
        }

        [Fact]
        public void OffsetsMoveRightAndUpInScaledUnitsAndTheClampKeepsThePanelOnScreen()
        {
            Game.Start(1920, 1080, 2f);
            // At scale 2 the margin is 68 and the offsets double. A positive OffsetY moves up, so
            // x = 68 + 20 = 88 and y = 68 − 20 = 48.
            Assert.Equal((88f, 48f), At(DashHudAnchor.TopLeft, 10f, 10f));
            // The 400 by 120 panel is clamped to 1920 − 400 = 1520 and 1080 − 120 = 960.
            Assert.Equal((1520f, 960f), At(DashHudAnchor.BottomRight, 1000f, -1000f));
            Assert.Equal((0f, 0f), At(DashHudAnchor.TopLeft, -1000f, 1000f));
        }

        [Fact]
        public void FeedbackGoesBelowWhenLessThan32ScaledUnitsAreAboveThePanel()
        {
            Game.Start(1920, 1080, 2f);
            Assert.False(Place(DashHudAnchor.TopLeft).FeedbackBelow);
            // The panel top at 68 leaves at least 2 × 32 = 64 above it, while 3 units up gives 68
            // − 6 = 62, under 64.
            Assert.True(Place(DashHudAnchor.TopLeft, 0f, 3f).FeedbackBelow);
        }

        [Fact]
        public void PaddingInsetsOnlyLeftAndRightAnchorsAndIsReReadEveryHalfSecond()
        {
            // 100 canvas units at canvas scale 1.5 are 150 pixels.
            Game.Start(1920, 1080, 1.5f, 100f);
            // Panel 300 by 90 with margin 51: x = 1920 − 300 − 51 − 150 = 1419 and y = 1080 − 90 −
            // 51 = 939. The centred x, (1920 − 300) / 2 = 810, takes no padding.
            Assert.Equal((1419f, 939f), At(DashHudAnchor.BottomRight));
            Assert.Equal((201f, 51f), At(DashHudAnchor.TopLeft));
            Assert.Equal((810f, 939f), At(DashHudAnchor.BottomCenter));

            Game.padding.currentValue = 0f;
            Assert.Equal((201f, 51f), At(DashHudAnchor.TopLeft));
            Game.WaitForRefresh();
            Assert.Equal((51f, 51f), At(DashHudAnchor.TopLeft));

            // A value that is not a float counts as no padding.
            Game.Start(1920, 1080, 1.5f, 100.0);
            Assert.Equal((51f, 51f), At(DashHudAnchor.TopLeft));
        }
    }
}
