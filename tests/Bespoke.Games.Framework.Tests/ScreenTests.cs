/*
 * The screen stack: loading on add, input to the topmost active screen, popups, transitions off
 * and removal, menu navigation and the message box.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    [Collection("Game")]
    public class ScreenTests
    {
        /// <summary>
        /// Counts each load, unload and input call. Whether the screen is a popup and how long it
        /// takes to transition off are both set in the constructor.
        /// </summary>
        private class CountingScreen : GameScreen
        {
            public int Loads;
            public int Unloads;
            public int Inputs;

            public CountingScreen(bool isPopup, double offSeconds)
            {
                IsPopup = isPopup;
                TransitionOffTime = TimeSpan.FromSeconds(offSeconds);
            }

            public override void LoadContent() { Loads++; }
            public override void UnloadContent() { Unloads++; }
            public override void HandleInput(ScreenInputManager inputManager) { Inputs++; }
        }

        private class TwoEntryMenu : MenuScreen
        {
            public string Chosen;

            public TwoEntryMenu() : base("Menu")
            {
                foreach (string text in new[] { "Resume", "Quit" })
                {
                    MenuEntry entry = new MenuEntry(text);
                    // foreach gives each pass its own text variable, so each entry's handler
                    // records its own label.
                    entry.Selected += delegate { Chosen = text; };
                    MenuEntries.Add(entry);
                }
            }
        }

        private readonly ScreenManager mScreenManager;

        public ScreenTests(GameFixture fixture)
        {
            // Each test gets a new screen manager, so no screens are left over from another test.
            mScreenManager = new ScreenManager(fixture.Game);
            mScreenManager.Initialize();
        }

        /// <summary>
        /// Feeds one keyboard state, with no gamepad input, to the input manager and then updates
        /// the screens with a 100 ms frame. Calling it with no keys releases whatever was held
        /// before.
        /// </summary>
        private void Step(params Keys[] keys)
        {
            mScreenManager.InputManager.Update(new KeyboardState(keys), new GamePadState());
            mScreenManager.UpdateScreens(GameFixture.Frame(100));
        }

        [Fact]
        public void Popup_TakesTheInputAndItsExitTransitionRemovesIt()
        {
            CountingScreen game = new CountingScreen(false, 0);
            CountingScreen popup = new CountingScreen(true, 0.5);
            mScreenManager.AddScreen(game);
            // The first step lets the game screen take input while it is still topmost, which is
            // the single input counted for it below.
            Step();
            mScreenManager.AddScreen(popup);
            Step();

            Assert.Equal(1, popup.Loads);
            Assert.Equal(1, popup.Inputs);
            Assert.Equal(1, game.Inputs);
            // The popup takes the input and the game screen stops being active, but a popup does
            // not hide what is below it, so the game screen stays in the Active state.
            Assert.False(game.IsActive);
            Assert.Equal(ScreenState.Active, game.ScreenState);

            popup.ExitScreen();
            // The transition off takes 0.5 s, so after one 100 ms step the popup is still on the
            // stack and transitioning off.
            Step();
            Assert.True(mScreenManager.ContainsScreen(popup));
            Assert.Equal(ScreenState.TransitionOff, popup.ScreenState);
            // Six more steps bring the total to 0.7 s, past the 0.5 s transition, so the popup is
            // removed, unloaded once, and the game screen becomes active again.
            for (int i = 0; i < 6; i++)
            {
                Step();
            }
            Assert.False(mScreenManager.ContainsScreen(popup));
            Assert.Equal(1, popup.Unloads);
            Assert.True(game.IsActive);
        }

        [Fact]
        public void CoveringScreen_HidesTheOneBelow()
        {
            CountingScreen below = new CountingScreen(false, 0);
            mScreenManager.AddScreen(below);
            mScreenManager.AddScreen(new CountingScreen(false, 0));
            Step();

            Assert.Equal(ScreenState.Hidden, below.ScreenState);
            // After one step the covering screen is fully opaque, with TransitionAlpha at 255.
            Assert.Equal(255, mScreenManager.Screens[1].TransitionAlpha);
        }

        [Fact]
        public void Menu_MovesSelectsAndCancels()
        {
            TwoEntryMenu menu = new TwoEntryMenu();
            mScreenManager.AddScreen(menu);
            Step();
            // An empty step between key steps releases the key, so each key counts as a new press.
            // Down moves to Quit and Enter selects it.
            Step(Keys.Down);
            Step();
            Step(Keys.Enter);
            Assert.Equal("Quit", menu.Chosen);

            Step();
            Step(Keys.Up);
            Step();
            // Space also selects the current entry, which Up has moved back to Resume.
            Step(Keys.Space);
            Assert.Equal("Resume", menu.Chosen);

            // Escape cancels the menu, which starts its exit.
            Step(Keys.Escape);
            Assert.True(menu.IsExiting);
        }

        [Fact]
        public void MessageBox_RaisesAcceptedAndCloses()
        {
            MessageBoxScreen accept = new MessageBoxScreen("Quit?");
            bool accepted = false;
            accept.Accepted += delegate { accepted = true; };
            mScreenManager.AddScreen(accept);
            Step();
            // Enter raises Accepted and, in the same step, starts closing the box.
            Step(Keys.Enter);
            Assert.True(accepted);
            Assert.True(accept.IsExiting);
        }
    }
}
