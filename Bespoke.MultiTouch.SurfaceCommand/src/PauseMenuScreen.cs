/*
 * Pause menu drawn as a popup over the game: Resume reuses the base cancel handler, while Quit
 * opens a confirmation message box, and only accepting that box exits the game.
 */
using System;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;

namespace Bespoke.MultiTouch.SurfaceCommand
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PauseMenuScreen()
            : base("Paused")
        {
            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;

            // Wiring Resume to OnCancel makes choosing it behave exactly like cancelling the menu.
            var resumeGameMenuEntry = new MenuEntry("Resume Game");
            resumeGameMenuEntry.Selected += OnCancel;
            MenuEntries.Add(resumeGameMenuEntry);

            var quitGameMenuEntry = new MenuEntry("Quit");
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            MenuEntries.Add(quitGameMenuEntry);
        }
        /// <summary>
        /// Draws the screen
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Dims the screens underneath to two thirds of the transition alpha, so the game stays
            // faintly visible; for example, 255 gives 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha*2/3);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        private void QuitGameMenuEntrySelected(object sender, EventArgs e)
        {
            var confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");
            // Only Accepted is handled, so declining the box leaves the pause menu in place.
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox);
        }

        private void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }
    }
}
