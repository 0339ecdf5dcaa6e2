/*
 * Event data for the handler of the same name.
 * Nothing in the tree raises the event or reads its data, so the class carries no members.
 */
using System;

namespace Bespoke.Common.Net
{
    /// <summary>
    /// Data received by a UDP server.
    /// </summary>
    public class UdpDataReceivedEventArgs : EventArgs
    {
    }
}
