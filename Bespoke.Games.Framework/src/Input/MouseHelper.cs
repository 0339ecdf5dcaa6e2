/*
 * Compares two snapshots of mouse state, the current frame's and the previous frame's, to answer
 * questions about position, movement, the wheel and the buttons. Absolute properties read only the
 * current snapshot, while relative, Was, held and edge properties read both. The class never polls
 * the mouse itself. Each frame the caller must copy CurrentState into LastState and then store a
 * fresh state in CurrentState. Otherwise deltas stay stale and press or release edges repeat or
 * get missed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.Input
{
    public class MouseHelper
    {
        /// <summary>
        /// Snapshot for the frame being processed; every Is and Absolute property reads only this
        /// one.
        /// </summary>
        private MouseState mCurrentState;
        /// <summary>
        /// Snapshot from the frame before; the relative, Was and edge properties compare against
        /// it.
        /// </summary>
        private MouseState mLastState;

        #region Properties

        /// <summary>
        /// The setter is how the caller advances a frame: assign the old value to LastState first,
        /// then replace this one.
        /// </summary>
        public MouseState CurrentState {
            get { return mCurrentState; }
            set { mCurrentState = value; }
        }

        public MouseState LastState
        {
            get { return mLastState; }
            set { mLastState = value; }
        }

        public bool MouseMovedThisFrame
        {
            // True if either axis changed, so a move of (5, 0) counts; a wheel change alone does
            // not.
            get { return (mCurrentState.X != mLastState.X || mCurrentState.Y != mLastState.Y); }
        }

        public Point AbsolutePosition
        {
            get { return new Point(mCurrentState.X, mCurrentState.Y); }
        }

        public int AbsolutePositionX
        {
            get { return mCurrentState.X; }
        }

        public int AbsolutePositionY
        {
            get { return mCurrentState.Y; }
        }

        /// <summary>
        /// This is the cumulative wheel value as reported, not the change since last frame;
        /// RelativeScrollWheelValue gives that.
        /// </summary>
        public int AbsoluteScrollWheelValue
        {
            get { return mCurrentState.ScrollWheelValue; }
        }

        public Point RelativePosition
        {
            // Per-frame movement: last (100, 40) and current (130, 35) give (30, -5).
            get { return (new Point(mCurrentState.X - mLastState.X, mCurrentState.Y - mLastState.Y)); }
        }

        public int RelativePositionX
        {
            get { return (mCurrentState.X - mLastState.X); }
        }

        public int RelativePositionY
        {
            get { return (mCurrentState.Y - mLastState.Y); }
        }

        public int RelativeScrollWheelValue
        {
            // Wheel change this frame; a last value of 120 and a current value of 240 give 120,
            // and scrolling the other way gives a negative result.
            get { return (mCurrentState.ScrollWheelValue - mLastState.ScrollWheelValue); }
        }

        public bool IsLeftButtonDown
        {
            get { return mCurrentState.LeftButton == ButtonState.Pressed; }
        }

        public bool IsLeftButtonHeldDown
        {
            // Held means pressed in both snapshots, so it is false on the first frame of a press.
            get { return IsLeftButtonDown && WasLeftButtonDown; }
        }

        public bool WasLeftButtonDown
        {
            get { return mLastState.LeftButton == ButtonState.Pressed; }
        }

        public bool WasLeftButtonPressedThisFrame
        {
            // Rising edge, down now and up last frame; if states advance every frame it is true
            // for exactly one frame per press.
            get { return IsLeftButtonDown && WasLeftButtonDown == false; }
        }

        public bool WasLeftButtonReleasedThisFrame
        {
            // Falling edge, up now and down last frame.
            get { return IsLeftButtonDown == false && WasLeftButtonDown; }
        }

        public bool IsRightButtonDown
        {
            get { return mCurrentState.RightButton == ButtonState.Pressed; }
        }

        public bool IsRightButtonHeldDown
        {
            get { return IsRightButtonDown && WasRightButtonDown; }
        }

        public bool WasRightButtonDown
        {
            get { return mLastState.RightButton == ButtonState.Pressed; }
        }

        public bool WasRightButtonPressedThisFrame
        {
            get { return IsRightButtonDown && WasRightButtonDown == false; }
        }

        public bool WasRightButtonReleasedThisFrame
        {
            get { return IsRightButtonDown == false && WasRightButtonDown; }
        }

        public bool IsMiddleButtonDown
        {
            get { return mCurrentState.MiddleButton == ButtonState.Pressed; }
        }

        public bool IsMiddleButtonHeldDown
        {
            get { return IsMiddleButtonDown && WasMiddleButtonDown; }
        }

        public bool WasMiddleButtonDown
        {
            get { return mLastState.MiddleButton == ButtonState.Pressed; }
        }

        public bool WasMiddleButtonPressedThisFrame
        {
            get { return IsMiddleButtonDown && WasMiddleButtonDown == false; }
        }

        public bool WasMiddleButtonReleasedThisFrame
        {
            get { return IsMiddleButtonDown == false && WasMiddleButtonDown; }
        }

        public bool IsXButton1Down
        {
            get { return mCurrentState.XButton1 == ButtonState.Pressed; }
        }

        /// <summary>
        /// The X buttons only have down, held and was-down checks; combine Is and Was to get press
        /// or release edges for them.
        /// </summary>
        public bool IsXButton1HeldDown
        {
            get { return (IsXButton1Down && WasXButton1Down); }
        }

        public bool WasXButton1Down
        {
            get { return mLastState.XButton1 == ButtonState.Pressed; }
        }

        public bool IsXButton2Down
        {
            get { return mCurrentState.XButton2 == ButtonState.Pressed; }
        }

        public bool IsXButton2HeldDown
        {
            get { return IsXButton2Down && WasXButton2Down; }
        }

        public bool WasXButton2Down
        {
            get { return mLastState.XButton2 == ButtonState.Pressed; }
        }

        #endregion

        /// <summary>
        /// Leaves both snapshots at their default values until the setters assign real states.
        /// </summary>
        internal MouseHelper()
        {
        }

        /// <summary>
        /// Constructs a new instance of the MouseHelper class.
        /// </summary>
        public MouseHelper(MouseState currentState, MouseState lastState)
        {
            mCurrentState = currentState;
            mLastState = lastState;
        }
    }
}
