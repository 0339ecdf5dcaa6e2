/*
 * Shows a popup menu over the running game with two entries. Resuming cancels the menu, and
 * quitting opens a confirmation box whose acceptance exits the whole game. While open, it darkens
 * what lies beneath it in step with its own transition.
 */
using System;
using Microsoft.Xna.Framework;
using Bespoke.Games.Framework;

namespace Bespoke.MultiTouch.Simon
{
    class PauseMenuScreen : MenuScreen
    {
        #region Constructor

        public PauseMenuScreen()
            : base("Paused")
        {
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            // Resume reuses the menu's cancel handler, so selecting it behaves the same as backing
            // out of the menu.
            resumeGameMenuEntry.Selected += OnCancel;
            MenuEntries.Add(resumeGameMenuEntry);

            MenuEntry quitGameMenuEntry = new MenuEntry("Quit");
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            MenuEntries.Add(quitGameMenuEntry);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Fades to two thirds of the transition alpha: fully shown, 255 * 2 / 3 gives 170 in
            // integer arithmetic, so the game behind stays dimly visible.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }

        #endregion

        #region Private EventHandlers

        private void QuitGameMenuEntrySelected(object sender, EventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            // Quitting takes effect only once the confirmation box raises Accepted.
            ScreenManager.AddScreen(confirmQuitMessageBox);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }


        #endregion
    }
}
