/*
 * Drives the whole game through the test Driver by pressing keys and running frames, and checks
 * the way from the splash screen to the menu, how the menu selection wraps, the frame rate shown
 * in the window title and quitting from the menu.
 */
using System.Reflection;
using Arkanoid;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    // Jobs 1, 2, 18 and 19: start, main menu, frame counter, quit.
    public class StartTests
    {
        [Fact]
        public void OpensOnTheSplashScreenAndEnterShowsTheMenu()
        {
            using var d = new Driver();
            Assert.Equal(GameState.SplashScreen, d.State);
            d.Press(Keys.Enter);
            Assert.Equal(GameState.MenuScreen, d.State);
        }

        [Fact]
        public void MenuSelectionWrapsAndEnterOpensTheChosenScreen()
        {
            using var d = new Driver();
            d.Press(Keys.Enter);
            d.Press(Keys.Up);
            // Up from the first item wraps to index 4, and Down wraps back to 0.
            Assert.Equal(4, d.Get<int>("selectedMenuItem"));
            d.Press(Keys.Down);
            Assert.Equal(0, d.Get<int>("selectedMenuItem"));
            float title = d.Get<float>("napisy");
            d.Menu("High scores");
            Assert.Equal(GameState.HighScores, d.State);
            // The napisy value must be lower once the High scores screen is open.
            Assert.True(d.Get<float>("napisy") < title);
            // Escape returns to the menu before the next item is chosen.
            d.Press(Keys.Escape);
            d.Menu("Options");
            Assert.Equal(GameState.ResolutionMenu, d.State);
        }

        [Fact]
        public void WindowTitleShowsTheFrameRate()
        {
            using var d = new Driver();
            d.Frames(70);
            // Seventy frames give the counter time to write a rate, which the title must show as a
            // number from 30 to 70.
            Assert.InRange(float.Parse(d.Game.Window.Title), 30, 70);
        }

        [Fact]
        public void ExitInTheMainMenuEndsTheGame()
        {
            using var d = new Driver();
            // The exit flag is read by reflection from MonoGame's non-public platform object. It
            // is 0 before Exit is chosen and 1 afterwards.
            object platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d.Game);
            var exiting = platform.GetType().GetField("_isExiting", BindingFlags.Instance | BindingFlags.NonPublic);
            d.Menu("High scores");
            // Opening High scores and leaving it with Escape must not set the flag.
            Assert.Equal(0, exiting.GetValue(platform));
            d.Press(Keys.Escape);
            d.Menu("Exit");
            Assert.Equal(1, exiting.GetValue(platform));
        }
    }
}
