using Microsoft.Xna.Framework;


namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Defines a mechanism for displaying messages.
    /// </summary>
    public interface IMessageDisplay : IDrawable, IUpdateable
    {
        /// <summary>
        /// Displays a message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        void ShowMessage(string message, params object[] parameters);
    }
}
