/*
 * Event data for the handler of the same name.
 * Nothing in the tree raises the event or reads its data, so the class carries no members.
 */
using System;

namespace Bespoke.Common.Net
{
    /// <summary>
    /// Data received over a TCP connection.
    /// </summary>
    public class TcpDataReceivedEventArgs : EventArgs
    {
    }
}
