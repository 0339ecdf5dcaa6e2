/*
 * Event data for the handler of the same name.
 */
using System;
using System.Net;

namespace Bespoke.Common.Net
{
    /// <summary>
    /// Data sent over a TCP connection.
    /// </summary>
    public class TcpDataSentEventArgs : EventArgs
    {
        private IPEndPoint mEndPoint;
        private byte[] mData;

        /// <summary>
        /// Gets the remote end point.
        /// </summary>
        public IPEndPoint EndPoint
        {
            get { return mEndPoint; }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public byte[] Data
        {
            get { return mData; }
        }

        /// <summary>
        /// Creates the event data.
        /// </summary>
        public TcpDataSentEventArgs(IPEndPoint endPoint, byte[] data)
        {
            mEndPoint = endPoint;
            mData = data;
        }
    }
}
