/*
 * Captures frames from a video capture device (web cam) at a frame rate and size, and raises
 * FrameReceived with a new bitmap for each frame. Start runs the capture loop on the calling
 * thread until Stop is called (also when Stop came first), so callers start it on a thread of their own.
 */
using System;
using System.Drawing;
using CameraDevice;

namespace Bespoke.Common.Video
{
    /// <summary>
    /// Captures frames from a web cam.
    /// </summary>
    public class WebCamService
    {
        /// <summary>
        /// Raised for each captured frame, on the capture thread.
        /// </summary>
        public event FrameReceivedHandler FrameReceived;

        #region Private Fields

        private int mDevice;
        private int mFrameRate;
        private int mWidth;
        private int mHeight;
        private volatile bool mIsRunning;
        private bool mStopRequested;
        private readonly object mSyncRoot = new object();

        #endregion

        /// <summary>
        /// Initializes a new <see cref="WebCamService"/> instance.
        /// </summary>
        /// <param name="device">The number of the capture device.</param>
        /// <param name="frameRate">Frames per second.</param>
        /// <param name="width">Frame width in pixels.</param>
        /// <param name="height">Frame height in pixels.</param>
        public WebCamService(int device, int frameRate, int width, int height)
        {
            mDevice = device;
            mFrameRate = frameRate;
            mWidth = width;
            mHeight = height;
        }

        #region Public Methods

        /// <summary>
        /// Opens the device and captures frames until <see cref="Stop"/> is called.
        /// </summary>
        public void Start()
        {
            using (VideoCaptureDevice captureDevice = new VideoCaptureDevice(mDevice))
            {
                captureDevice.Open(mFrameRate, mWidth, mHeight);
                lock (mSyncRoot)
                {
                    // A Stop that came before the capture thread got here ends the capture now.
                    if (mStopRequested)
                    {
                        mStopRequested = false;
                        return;
                    }

                    mIsRunning = true;
                }

                while (mIsRunning)
                {
                    Bitmap frame = captureDevice.WaitForFrame();
                    if (mIsRunning)
                    {
                        OnFrameReceived(frame);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the capture loop after the frame in hand.
        /// </summary>
        public void Stop()
        {
            lock (mSyncRoot)
            {
                if (mIsRunning)
                {
                    mIsRunning = false;
                }
                else
                {
                    mStopRequested = true;
                }
            }
        }

        #endregion

        #region Private Methods

        private void OnFrameReceived(Bitmap frame)
        {
            FrameReceivedHandler handler = FrameReceived;
            if (handler != null)
            {
                handler(this, new FrameReceivedEventArgs(frame));
            }
        }

        #endregion
    }
}
