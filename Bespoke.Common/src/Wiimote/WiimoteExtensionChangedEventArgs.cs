/*
 * Event data pairing an extension type with an inserted flag, both filled in by the constructor
 * and left as writable public fields.
 */
using System;

namespace Bespoke.Common.Wiimote
{
    public class WiimoteExtensionChangedEventArgs : EventArgs
    {
        public ExtensionType ExtensionType;
        public bool Inserted;

        public WiimoteExtensionChangedEventArgs(ExtensionType type, bool inserted)
        {
            ExtensionType = type;
            Inserted = inserted;
        }
    }
}
