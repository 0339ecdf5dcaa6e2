/*
 * The state of a Wiimote as reported with each change: its accelerometer and its buttons.
 */
using System;

namespace Bespoke.Common.Wiimote
{
    /// <summary>
    /// The current state of a Wiimote.
    /// </summary>
    [Serializable]
    public class WiimoteState
    {
        /// <summary>
        /// The accelerometer state.
        /// </summary>
        public AccelState AccelState;

        /// <summary>
        /// The button state.
        /// </summary>
        public ButtonState ButtonState;
    }

    /// <summary>
    /// The accelerometer readings: raw bytes and their calibrated values.
    /// </summary>
    [Serializable]
    public struct AccelState
    {
        /// <summary>Raw readings.</summary>
        public byte RawX, RawY, RawZ;

        /// <summary>Calibrated readings.</summary>
        public float X, Y, Z;
    }

    /// <summary>
    /// Whether each button is pressed, named as in Buttons.
    /// </summary>
    [Serializable]
    public struct ButtonState
    {
        /// <summary>Button flags.</summary>
        public bool A, B, Plus, Home, Minus, One, Two, Up, Down, Left, Right;
    }

    /// <summary>
    /// The extension plugged into a Wiimote.
    /// </summary>
    public enum ExtensionType : byte
    {
        /// <summary>No extension.</summary>
        None,

        /// <summary>A Nunchuk.</summary>
        Nunchuk,

        /// <summary>A Classic Controller.</summary>
        ClassicController
    }
}
