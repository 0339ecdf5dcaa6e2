/*
 * Event data for TcpConnectedHandler.
 * Nothing in the tree raises the event or reads its data, so the class carries no members.
 */
using System;

namespace Bespoke.Common.Net
{
    /// <summary>
    /// A TCP connection made with a remote end point.
    /// </summary>
    public class TcpConnectedEventArgs : EventArgs
    {
    }
}
