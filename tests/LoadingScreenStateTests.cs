/*
 * Checks that the loading screen reads as shown only while the overlay state is Shown and the UI
 * manager has not been destroyed.
 */
using PerfectRandom.Sulfur.Core.UI;
using UnityEngine;
using Xunit;

namespace MeleeExpansion.Tests
{
    public class LoadingScreenStateTests
    {
        [Fact]
        public void IsShownOnlyWhileTheOverlayIsShownAndTheUIManagerLives()
        {
            Game.Start(1920, 1080, overlay: UIState.Shown);
            Assert.True(LoadingScreenState.IsShown());

            Game.uiManager.loadingOverlay.state = UIState.Hidden;
            Assert.False(LoadingScreenState.IsShown());

            Game.uiManager.loadingOverlay.state = UIState.Shown;
            // Destroy makes the manager compare equal to null while its overlay stays Shown.
            Object.Destroy(Game.uiManager);
            Assert.False(LoadingScreenState.IsShown());
        }
    }
}
