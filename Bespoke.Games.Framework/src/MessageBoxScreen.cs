/*
 * A popup asking a yes/no question: choosing (Space, Enter, A) raises Accepted and closes the
 * box, cancelling (Escape, B, Back) closes it. It darkens the screens beneath and shows the
 * message with the keys to press on a dark panel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// A popup message box.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        private static readonly string UsageText = "\nSpace, Enter = ok\nEsc = cancel";

        private string mMessage;

        #region Events

        /// <summary>
        /// Raised when the player accepts the message.
        /// </summary>
        public event EventHandler<EventArgs> Accepted;

        #endregion

        /// <summary>
        /// Initializes a message box showing the message and the keys to press.
        /// </summary>
        public MessageBoxScreen(string message)
        {
            mMessage = message + UsageText;
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        #region Public Methods

        /// <summary>
        /// Accepts or cancels the message.
        /// </summary>
        public override void HandleInput(ScreenInputManager inputManager)
        {
            if (inputManager.MenuSelect)
            {
                if (Accepted != null)
                {
                    Accepted(this, EventArgs.Empty);
                }
                ExitScreen();
            }
            else if (inputManager.MenuCancel)
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Darkens the screens beneath and draws the message on its panel.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 textSize = font.MeasureString(mMessage);
            Vector2 textPosition = (new Vector2(viewport.Width, viewport.Height) - textSize) / 2;
            const int hPad = 32;
            const int vPad = 16;
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad, (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2, (int)textSize.Y + vPad * 2);

            ScreenManager.DrawRectangle(backgroundRectangle, new Color((byte)40, (byte)40, (byte)80, TransitionAlpha));

            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            ScreenManager.SpriteBatch.DrawString(font, mMessage, textPosition, new Color((byte)255, (byte)255, (byte)255, TransitionAlpha));
            ScreenManager.SpriteBatch.End();
        }

        #endregion
    }
}
