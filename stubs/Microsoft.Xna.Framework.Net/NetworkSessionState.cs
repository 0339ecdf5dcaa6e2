/*
 * Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net.NetworkSessionState, which MonoGame dropped:
 * the states a local session passes through.
 */
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The state of a network session.
    /// </summary>
    public enum NetworkSessionState
    {
        /// <summary>
        /// The session is waiting in its lobby for a game to start.
        /// </summary>
        Lobby,

        /// <summary>
        /// The session has ended; it can no longer be updated.
        /// </summary>
        Ended
    }
}
