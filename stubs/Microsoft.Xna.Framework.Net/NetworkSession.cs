/*
 * Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net.NetworkSession, which MonoGame dropped. There
 * is no Xbox LIVE or System Link here, so this is a local session: it has no remote peers and no
 * transport. A game registers one as a service; whoever pumps it calls Update. The session waits
 * in its lobby until Dispose ends it; like XNA's, Update on an ended session throws.
 */
using System;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A local network session without remote peers.
    /// </summary>
    public sealed class NetworkSession : IDisposable
    {
        #region Fields

        private NetworkSessionState mSessionState;
        private bool mIsDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current state of the session.
        /// </summary>
        public NetworkSessionState SessionState
        {
            get { return mSessionState; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a local session waiting in its lobby.
        /// </summary>
        public NetworkSession()
        {
            mSessionState = NetworkSessionState.Lobby;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Pumps the session. A local session has no packets to send or receive, so this only
        /// checks that the session has not ended.
        /// </summary>
        public void Update()
        {
            ThrowIfDisposed();
        }

        /// <summary>
        /// Ends the session.
        /// </summary>
        public void Dispose()
        {
            mIsDisposed = true;
            mSessionState = NetworkSessionState.Ended;
        }

        #endregion

        #region Private Methods

        private void ThrowIfDisposed()
        {
            if (mIsDisposed)
            {
                throw new ObjectDisposedException(typeof(NetworkSession).Name);
            }
        }

        #endregion
    }
}
