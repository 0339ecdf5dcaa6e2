/*
 * Carries the mouse state to handlers of mouse events.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.UI
{
    /// <summary>
    /// Event arguments of a mouse event.
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        private MouseState mMouseState;

        /// <summary>
        /// Gets the mouse state.
        /// </summary>
        public MouseState MouseState
        {
            get { return mMouseState; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseEventArgs"/> class.
        /// </summary>
        public MouseEventArgs(MouseState mouseState)
        {
            mMouseState = mouseState;
        }
    }
}
