/*
 * Turns touch frames from an FtirSurface into mouse and keyboard input through InputManager. Each
 * frame runs one step of a three-state machine: Pointer moves the cursor and clicks, ButtonDown
 * drags with a button held, and Scroll sends wheel steps or window-switching keys. Start
 * subscribes the handler and Stop removes it; Pause and Resume only set a flag that the handler
 * checks first. The thresholds are copied from Configuration.Surface.MouseEmulator in the
 * constructor.
 */
#region Using Directives

using System;

using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

#endregion Using Directives

namespace Bespoke.MultiTouch.Framework
{
    public class MouseEmulator
    {
        public static readonly float DefaultClickDistanceThreshold = 200.0f;

        public static readonly TimeSpan DefaultSinglePointClickTimeThreshold = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// The double-click threshold is read directly by the frame handler, while the other
        /// thresholds come from configuration.
        /// </summary>
        public static readonly TimeSpan DefaultDoubleClickTimeThreshold = TimeSpan.FromMilliseconds(100);

        public static readonly float DefaultScrollSpeedThreshold = 0.025f;

        /// <summary>
        /// Minimum gap between two window-switching sends, so a steady swipe steps once every 350
        /// ms instead of on every frame.
        /// </summary>
        private static readonly TimeSpan SendDelay = TimeSpan.FromMilliseconds(350);

        private bool mIsRunning;
        private bool mIsPaused;
        private FtirSurface mFtirSurface;
        /// <summary>
        /// Kept so that Stop removes the same delegate that Start added.
        /// </summary>
        private FtirSurface.FtirFrameReceivedHandler mFtirFrameReceivedHandler;
        private MouseEmulator.MouseState mMouseState;
        /// <summary>
        /// The button pressed on entering ButtonDown, or None when a double click was sent instead;
        /// ButtonDown releases it when a finger lifts.
        /// </summary>
        private InputManager.MouseButtons mCurrentMouseButton;
        private float mClickDistanceThreshold;
        private Boolean mSinglePointClickEnabled;
        /// <summary>
        /// The most recent lone touch in Pointer state, remembered so that lifting it can produce a
        /// left click; cleared when two fingers are seen or the state is ButtonDown.
        /// </summary>
        private FtirPoint mSingleClickPoint;
        private TimeSpan mSinglePointClickTimeThreshold;
        private float mScrollSpeedThreshold;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first window-switch send is not delayed.
        /// </summary>
        private DateTime mLastSendTimeStamp;

        /// <summary>
        /// Set once a switching sequence has begun with AltTab(false) or AltShiftTab(false); later
        /// swipes then send only Tab or ShiftTab, and leaving Scroll ends the sequence.
        /// </summary>
        private bool mAltTabDown;
        private bool mAltShiftTabDown;

        public Boolean IsRunning
        {
            get { return this.mIsRunning; }
        }

        public Boolean IsPaused
        {
            get { return this.mIsPaused; }
        }

        public float ClickDistanceThreshold
        {
            get { return this.mClickDistanceThreshold; }
            set { this.mClickDistanceThreshold = value; }
        }

        public Boolean SinglePointClickEnabled
        {
            get { return this.mSinglePointClickEnabled; }
            set { this.mSinglePointClickEnabled = value; }
        }

        public TimeSpan SinglePointClickTimeThreshold
        {
            get { return this.mSinglePointClickTimeThreshold; }
            set { this.mSinglePointClickTimeThreshold = value; }
        }

        public float ScrollSpeedThreshold
        {
            get { return this.mScrollSpeedThreshold; }
            set { this.mScrollSpeedThreshold = value; }
        }

        public MouseEmulator(FtirSurface ftirSurface)
        {
            Assert.ParamIsNotNull(ftirSurface);
            this.mFtirSurface = ftirSurface;
            this.mFtirFrameReceivedHandler = new FtirSurface.FtirFrameReceivedHandler(this.mFtirSurface_FtirFrameReceived);
            this.mMouseState = MouseEmulator.MouseState.Pointer;
            MouseEmulatorElement mouseEmulatorConfig = Configuration.Surface.MouseEmulator;
            this.mClickDistanceThreshold = mouseEmulatorConfig.ClickDistanceThreshold;
            this.mSinglePointClickEnabled = mouseEmulatorConfig.SinglePointClickEnabled;
            this.mSinglePointClickTimeThreshold = mouseEmulatorConfig.SinglePointClickTimeThreshold;
            this.mScrollSpeedThreshold = mouseEmulatorConfig.ScrollSpeedThreshold;
        }

        public void Start()
        {
            // The guard keeps a second Start from subscribing the handler twice; Start also clears
            // any pause.
            if (!this.mIsRunning)
            {
                this.mFtirSurface.FtirFrameReceived += this.mFtirFrameReceivedHandler;
                this.mIsRunning = true;
                this.mIsPaused = false;
            }
        }

        public void Stop()
        {
            // Clears IsRunning but leaves IsPaused as it is; the next Start resets it.
            this.mFtirSurface.FtirFrameReceived -= this.mFtirFrameReceivedHandler;
            this.mIsRunning = false;
        }

        /// <summary>
        /// Leaves the pointer alone until Resume; frames keep arriving but are not handled.
        /// </summary>
        public void Pause()
        {
            this.mIsPaused = true;
        }

        public void Resume()
        {
            this.mIsPaused = false;
        }

        private enum MouseState
        {
            Pointer,
            ButtonDown,
            Scroll
        }

        private void mFtirSurface_FtirFrameReceived(Object sender, FtirFrameReceivedEventArgs e)
        {
            // A paused emulator drops the frame without touching its state, so a pending click or
            // a held button stays as it was until Resume.
            if (this.mIsPaused)
            {
                return;
            }

            // Works from the surface's current points rather than anything carried in the event
            // arguments.
            FtirPointCollection ftirPoints = this.mFtirSurface.CurrentFtirPoints;
            switch (this.mMouseState)
            {
                case MouseEmulator.MouseState.Pointer:
                    {
                        // Reset on every Pointer frame so a button from an earlier press never
                        // carries into the next ButtonDown.
                        this.mCurrentMouseButton = InputManager.MouseButtons.None;
                        if (ftirPoints.Count == 0)
                        {
                            // Lifting a lone finger clicks only if it was down no longer than the
                            // single-point threshold; a longer touch leaves mSingleClickPoint set
                            // and sends nothing.
                            if (this.mSinglePointClickEnabled && this.mSingleClickPoint != null)
                            {
                                if (this.mSingleClickPoint.Duration <= this.SinglePointClickTimeThreshold)
                                {
                                    InputManager.MouseClick(InputManager.MouseButtons.Left);
                                    this.mSingleClickPoint = null;
                                }
                            }
                        }
                        else if (ftirPoints.Count == 1)
                        {
                            this.mSingleClickPoint = ftirPoints[0];
                            Vector2 position = this.mSingleClickPoint.Center;
                            // The cast truncates toward zero, so a center of (10.9, 20.4) moves
                            // the cursor to (10, 20).
                            InputManager.MouseMove((Int32)position.X, (Int32)position.Y);
                        }
                        else if (ftirPoints.Count == 2)
                        {
                            // Two fingers cancel any pending single click, and first becomes the
                            // finger with the longer Duration, the one that landed earlier. Three
                            // or more fingers match no branch here, so nothing is sent.
                            this.mSingleClickPoint = null;
                            FtirPoint first;
                            FtirPoint second;
                            if (ftirPoints[0].Duration < ftirPoints[1].Duration)
                            {
                                first = ftirPoints[1];
                                second = ftirPoints[0];
                            }
                            else
                            {
                                first = ftirPoints[0];
                                second = ftirPoints[1];
                            }
                            // Fingers within ClickDistanceThreshold of each other press a button;
                            // farther apart they can only start scrolling.
                            if (Math.Abs(Vector2.Distance(first.Position, second.Position)) <= this.mClickDistanceThreshold)
                            {
                                // Two fingers landing within 100 ms of each other count as one
                                // double click at the older finger; with no button pressed,
                                // ButtonDown returns to Pointer when a finger lifts.
                                if (first.Duration - second.Duration <= MouseEmulator.DefaultDoubleClickTimeThreshold)
                                {
                                    Vector2 position = first.Center;
                                    InputManager.MouseMove((Int32)position.X, (Int32)position.Y);
                                    InputManager.MouseDoubleClick();
                                    this.mMouseState = MouseEmulator.MouseState.ButtonDown;
                                }
                                else
                                {
                                    FtirPoint leftPoint;
                                    FtirPoint rightPoint;
                                    if (first.Position.X <= second.Position.X)
                                    {
                                        leftPoint = first;
                                        rightPoint = second;
                                    }
                                    else
                                    {
                                        leftPoint = second;
                                        rightPoint = first;
                                    }
                                    // The newer finger picks the button by its side: with a finger
                                    // resting at x = 100 for 800 ms and a tap at x = 300, the left
                                    // point is the older one, 800 < 50 is false, and Right is
                                    // pressed; tapping to the left of the resting finger gives
                                    // Left.
                                    this.mCurrentMouseButton = leftPoint.Duration < rightPoint.Duration ? InputManager.MouseButtons.Left : InputManager.MouseButtons.Right;
                                    InputManager.MouseDown(this.mCurrentMouseButton);
                                    this.mMouseState = MouseEmulator.MouseState.ButtonDown;
                                }
                            }
                            else if (first.IsAnchorPoint || second.IsAnchorPoint)
                            {
                                // Fingers too far apart for a click enter Scroll only if one of
                                // them is an anchor point; otherwise the state stays Pointer.
                                this.mMouseState = MouseEmulator.MouseState.Scroll;
                            }
                        }
                        break;
                    }
                case MouseEmulator.MouseState.ButtonDown:
                    {
                        this.mSingleClickPoint = null;
                        // Lifting either finger ends the drag and releases the held button, if
                        // any; with three or more fingers the drag goes on using the first two
                        // entries.
                        if (ftirPoints.Count < 2)
                        {
                            if (this.mCurrentMouseButton != InputManager.MouseButtons.None)
                            {
                                InputManager.MouseUp(this.mCurrentMouseButton);
                            }
                            this.mMouseState = MouseEmulator.MouseState.Pointer;
                        }
                        else
                        {
                            // Drags with the later finger (the shorter Duration), the one that
                            // chose the button.
                            Vector2 position = (ftirPoints[0].Duration < ftirPoints[1].Duration ? ftirPoints[0] : ftirPoints[1]).Center;
                            InputManager.MouseMove((Int32)position.X, (Int32)position.Y);
                        }
                        break;
                    }
                case MouseEmulator.MouseState.Scroll:
                    {
                        // Any finger count other than two leaves Scroll; an open switching
                        // sequence is closed by calling the same method with true that opened it
                        // with false, and its flag is cleared.
                        if (ftirPoints.Count != 2)
                        {
                            if (this.mAltTabDown)
                            {
                                InputManager.AltTab(true);
                                mAltTabDown = false;
                            }
                            if (this.mAltShiftTabDown)
                            {
                                InputManager.AltShiftTab(true);
                                mAltShiftTabDown = false;
                            }
                            this.mMouseState = MouseEmulator.MouseState.Pointer;
                        }
                        else
                        {
                            FtirPoint first = ftirPoints[0];
                            FtirPoint second = ftirPoints[1];
                            FtirPoint leftPoint;
                            FtirPoint rightPoint;
                            // Vertical scrolling needs the left finger, by X, to be an anchor and
                            // the right one to move faster than the threshold and mostly up or
                            // down, with |Direction.Y| over 1.5 times |Direction.X|; Direction
                            // (0.1, 0.5) passes, since 0.5 > 0.15.
                            if (first.Position.X <= second.Position.X)
                            {
                                leftPoint = first;
                                rightPoint = second;
                            }
                            else
                            {
                                leftPoint = second;
                                rightPoint = first;
                            }
                            if (leftPoint.IsAnchorPoint && (Math.Abs(rightPoint.Speed) > this.ScrollSpeedThreshold) &&
                                 (Math.Abs(rightPoint.Direction.Y) > 0) && (Math.Abs(rightPoint.Direction.Y) > Math.Abs(1.5f * rightPoint.Direction.X)))
                            {
                                // A positive Direction.Y sends -1, which unchecked turns into
                                // uint.MaxValue, the same bits as -1; otherwise 1 is sent. Each
                                // qualifying frame sends one step.
                                uint delta = unchecked((uint)((rightPoint.Direction.Y > 0) ? -1 : 1));
                                InputManager.MouseWheel(delta);
                            }
                            else
                            {
                                // Horizontal switching, tried only when the vertical test fails,
                                // reuses the names: leftPoint now holds the point with the smaller
                                // Y and rightPoint the other, which must be the anchor while
                                // leftPoint moves mostly sideways by the same 1.5 ratio.
                                if (first.Position.Y <= second.Position.Y)
                                {
                                    leftPoint = first;
                                    rightPoint = second;
                                }
                                else
                                {
                                    leftPoint = second;
                                    rightPoint = first;
                                }
                                if ((rightPoint.IsAnchorPoint && (Math.Abs(leftPoint.Speed) > this.ScrollSpeedThreshold) &&
                                     (Math.Abs(leftPoint.Direction.X) > 0) && (Math.Abs(leftPoint.Direction.X) > Math.Abs(1.5f * leftPoint.Direction.Y))))
                                {
                                    if (DateTime.Now - this.mLastSendTimeStamp > SendDelay)
                                    {
                                        this.mLastSendTimeStamp = DateTime.Now;
                                        // Moving right opens the switcher with AltTab(false) the
                                        // first time and then sends Tab; moving left does the same
                                        // with AltShiftTab(false) and ShiftTab. Once either flag
                                        // is set, both directions step within that sequence.
                                        if (leftPoint.Direction.X > 0)
                                        {
                                            if (mAltTabDown || mAltShiftTabDown)
                                                InputManager.Tab();
                                            else
                                            {
                                                mAltTabDown = true;
                                                InputManager.AltTab(false);
                                            }
                                        }
                                        else
                                        {
                                            if (mAltTabDown || mAltShiftTabDown)
                                                InputManager.ShiftTab();
                                            else
                                            {
                                                mAltShiftTabDown = true;
                                                InputManager.AltShiftTab(false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
        }
    }
}
