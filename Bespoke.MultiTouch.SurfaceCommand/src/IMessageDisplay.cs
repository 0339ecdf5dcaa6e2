/*
 * A drawable, updateable component that shows a message with optional parameters.
 */
using Microsoft.Xna.Framework;

namespace Bespoke.MultiTouch.SurfaceCommand
{
    interface IMessageDisplay : IDrawable, IUpdateable
    {
        void ShowMessage(string message, params object[] parameters);
    }
}
