/*
 * Event data holding the WiimoteState given to the constructor in a public field.
 */
using System;

namespace Bespoke.Common.Wiimote
{
    public class WiimoteChangedEventArgs : EventArgs
    {
        public WiimoteState WiimoteState;

        public WiimoteChangedEventArgs(WiimoteState ws)
        {
            WiimoteState = ws;
        }
    }
}
