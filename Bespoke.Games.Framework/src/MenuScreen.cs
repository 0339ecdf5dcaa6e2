/*
 * A screen listing menu entries under a title. Up and Down move the selection (wrapping around),
 * choosing raises the selected entry's Selected event, and cancelling exits the menu. While it
 * transitions the entries slide in from the side.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Base class of the menu screens.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        private List<MenuEntry> mMenuEntries;
        private int mSelectedEntry;
        private string mMenuTitle;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the menu entries, top first.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return mMenuEntries; }
        }

        #endregion

        /// <summary>
        /// Initializes a menu with the given title and half-second transitions.
        /// </summary>
        protected MenuScreen(string menuTitle)
        {
            mMenuEntries = new List<MenuEntry>();
            mMenuTitle = menuTitle;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #region Public Methods

        /// <summary>
        /// Moves the selection, chooses the selected entry or cancels the menu.
        /// </summary>
        public override void HandleInput(ScreenInputManager inputManager)
        {
            if (mMenuEntries.Count == 0)
            {
                if (inputManager.MenuCancel)
                {
                    OnCancel();
                }
                return;
            }

            if (inputManager.MenuUp)
            {
                mSelectedEntry = (mSelectedEntry + mMenuEntries.Count - 1) % mMenuEntries.Count;
            }
            if (inputManager.MenuDown)
            {
                mSelectedEntry = (mSelectedEntry + 1) % mMenuEntries.Count;
            }

            if (inputManager.MenuSelect)
            {
                OnSelectEntry(mSelectedEntry);
            }
            else if (inputManager.MenuCancel)
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Updates the entries' selection effects.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < mMenuEntries.Count; i++)
            {
                mMenuEntries[i].Update(this, IsActive && (i == mSelectedEntry), gameTime);
            }
        }

        /// <summary>
        /// Draws the title and the entries, centred, sliding in while the menu transitions.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            int totalHeight = 0;
            foreach (MenuEntry entry in mMenuEntries)
            {
                totalHeight += entry.GetHeight(this);
            }

            Vector2 position = new Vector2(0, (viewport.Height - totalHeight) / 2.0f);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            for (int i = 0; i < mMenuEntries.Count; i++)
            {
                MenuEntry entry = mMenuEntries[i];
                float width = font.MeasureString(entry.Text).X;
                position.X = (viewport.Width - width) / 2.0f;
                if (ScreenState == ScreenState.TransitionOn)
                {
                    position.X -= transitionOffset * 256;
                }
                else
                {
                    position.X += transitionOffset * 512;
                }

                entry.Draw(this, position, IsActive && (i == mSelectedEntry), gameTime);
                position.Y += entry.GetHeight(this);
            }

            Vector2 titleSize = font.MeasureString(mMenuTitle);
            Vector2 titlePosition = new Vector2(viewport.Width / 2.0f, (viewport.Height - totalHeight) / 2.0f - titleSize.Y * 1.5f);
            titlePosition.Y -= transitionOffset * 100;
            Color titleColor = new Color((byte)192, (byte)192, (byte)192, TransitionAlpha);
            spriteBatch.DrawString(font, mMenuTitle, titlePosition, titleColor, 0, titleSize / 2, 1.25f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises the Selected event of the entry at the index.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex)
        {
            mMenuEntries[entryIndex].OnSelectEntry();
        }

        /// <summary>
        /// Exits the menu.
        /// </summary>
        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// Exits the menu; an event handler form of OnCancel.
        /// </summary>
        protected void OnCancel(object sender, EventArgs e)
        {
            OnCancel();
        }

        #endregion
    }
}
