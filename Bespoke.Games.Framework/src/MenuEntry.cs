/*
 * Draws one menu line of text that pulses in size while selected, and raises Selected when
 * OnSelectEntry is called. Update moves a per-entry fade value toward 1 while the entry is
 * selected and toward 0 otherwise. Draw multiplies the pulse by that fade, so the pulse eases in
 * and out instead of snapping. The text uses the screen's shared sprite batch and font, and its
 * alpha follows the screen's transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntry
    {
        #region Fields

        string mText;
        /// <summary>
        /// Ranges from 0 to 1; 0 gives no pulse and 1 gives the full pulse.
        /// </summary>
        float mSelectionFade;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<EventArgs> Selected;

        #endregion

        /// <summary>
        /// Constructs a new instance of the menu entry class.
        /// </summary>
        public MenuEntry(string text)
        {
            mText = text;
        }

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Add to the selection effect timer.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
            {
                // At 4 per second a full fade takes 0.25 s; at 60 frames per second each step adds
                // about 0.067, so it takes about 15 frames.
                mSelectionFade = Math.Min(mSelectionFade + fadeSpeed, 1);
            }
            else
            {
                mSelectionFade = Math.Max(mSelectionFade - fadeSpeed, 0);
            }
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Color.Yellow : Color.White;

            double time = gameTime.TotalGameTime.TotalSeconds;

            // The sine shifted up by 1 runs from 0 to 2, at 6 radians per second, which is roughly
            // one cycle per second.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // At full fade the scale swings between 1 and 1.1; at fade 0 it stays at 1.
            float scale = 1 + pulsate * 0.05f * mSelectionFade;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

            // An origin at half the line height puts the position at the vertical middle of the
            // text's left edge, so scaling grows the text evenly up and down around it.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            spriteBatch.DrawString(font, mText, position, color, 0,
                origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // The height ignores the pulse scale, so layout stays fixed while the text pulses.
            return screen.ScreenManager.Font.LineSpacing;
        }

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry()
        {
            // The null check avoids invoking the event when nothing has subscribed.
            if (Selected != null)
                Selected(this, EventArgs.Empty);
        }
    }
}
