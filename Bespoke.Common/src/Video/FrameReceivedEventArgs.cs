/*
 * Event data of WebCamService.FrameReceived: the captured frame.
 */
using System;
using System.Drawing;

namespace Bespoke.Common.Video
{
    /// <summary>
    /// Handles a frame captured by a <see cref="WebCamService"/>.
    /// </summary>
    public delegate void FrameReceivedHandler(object sender, FrameReceivedEventArgs e);

    /// <summary>
    /// Carries one captured frame.
    /// </summary>
    public class FrameReceivedEventArgs : EventArgs
    {
        private Bitmap mFrame;

        /// <summary>
        /// Gets the frame, a new bitmap that belongs to the receiver.
        /// </summary>
        public Bitmap Frame
        {
            get { return mFrame; }
        }

        /// <summary>
        /// Initializes a new <see cref="FrameReceivedEventArgs"/> instance.
        /// </summary>
        /// <param name="frame">The captured frame.</param>
        public FrameReceivedEventArgs(Bitmap frame)
        {
            Assert.ParamIsNotNull("frame", frame);
            mFrame = frame;
        }
    }
}
