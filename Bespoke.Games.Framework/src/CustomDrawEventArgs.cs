/*
 * Carries the GameTime of a Draw call to handlers of CustomDraw events.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Event arguments of a custom draw event.
    /// </summary>
    public class CustomDrawEventArgs : EventArgs
    {
        private GameTime mGameTime;

        /// <summary>
        /// Gets the timing values of the Draw call.
        /// </summary>
        public GameTime GameTime
        {
            get { return mGameTime; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomDrawEventArgs"/> class.
        /// </summary>
        public CustomDrawEventArgs(GameTime gameTime)
        {
            mGameTime = gameTime;
        }
    }
}
