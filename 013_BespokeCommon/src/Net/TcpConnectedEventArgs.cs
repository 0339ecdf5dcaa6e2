/*
 * Event data for TcpConnectedHandler.
 */
using System;
using System.Net;

namespace Bespoke.Common.Net
{
    /// <summary>
    /// A TCP connection made with a remote end point.
    /// </summary>
    public class TcpConnectedEventArgs : EventArgs
    {
        private IPEndPoint mRemoteEndPoint;

        /// <summary>
        /// Gets the remote end point of the connection.
        /// </summary>
        public IPEndPoint RemoteEndPoint
        {
            get { return mRemoteEndPoint; }
        }

        /// <summary>
        /// Creates the event data.
        /// </summary>
        public TcpConnectedEventArgs(IPEndPoint remoteEndPoint)
        {
            mRemoteEndPoint = remoteEndPoint;
        }
    }
}
