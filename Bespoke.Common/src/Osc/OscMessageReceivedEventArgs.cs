/*
 * Event data for the handler of the same name.
 */
using System;

namespace Bespoke.Common.Osc
{
    /// <summary>
    /// A message received by an OSC server.
    /// </summary>
    public class OscMessageReceivedEventArgs : EventArgs
    {
        private OscMessage mMessage;

        /// <summary>
        /// Gets the received message.
        /// </summary>
        public OscMessage Message
        {
            get { return mMessage; }
        }

        /// <summary>
        /// Creates the event data.
        /// </summary>
        public OscMessageReceivedEventArgs(OscMessage message)
        {
            mMessage = message;
        }
    }
}
