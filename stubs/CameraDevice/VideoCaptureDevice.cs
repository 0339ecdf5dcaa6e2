/*
 * Stand-in for a video capture device (the web cam under an FTIR surface). No camera can be had
 * here, so the device plays a folder of image files instead: device 0 reads the folder named by
 * the environment variable CAMERA_FRAMES, device N (N > 0) the one named by CAMERA_FRAMES_N. The
 * files (.png, .bmp, .jpg, .jpeg, .gif, .tif, .tiff) are delivered in name order (ordinal), then
 * again from the first, at the frame rate asked for, each as a new 24 bpp RGB Bitmap of the asked
 * size (a file of another size is stretched to it). A frame that is asked for late is delivered at
 * once; no frame is skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace CameraDevice
{
    /// <summary>
    /// A video capture device that plays a folder of image files as its frames.
    /// </summary>
    public class VideoCaptureDevice : IDisposable
    {
        #region Constants

        // The environment variable naming the frame folder of device 0; device N appends "_N".
        private const string FramesFolderVariable = "CAMERA_FRAMES";

        private static readonly string[] sImageExtensions = { ".png", ".bmp", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };

        #endregion

        #region Private Fields

        private int mDevice;
        private string mFramesFolder;
        private string[] mFrameFiles;
        private int mNextFrameIndex;
        private int mWidth;
        private int mHeight;
        private TimeSpan mFrameInterval;
        private Stopwatch mClock;
        private TimeSpan mNextFrameTime;
        private bool mIsOpen;

        #endregion

        /// <summary>
        /// Initializes a new <see cref="VideoCaptureDevice"/> for a device number.
        /// </summary>
        /// <param name="device">The device number.</param>
        public VideoCaptureDevice(int device)
        {
            mDevice = device;
            string variable = device == 0 ? FramesFolderVariable : FramesFolderVariable + "_" + device;
            mFramesFolder = Environment.GetEnvironmentVariable(variable);
            if (String.IsNullOrEmpty(mFramesFolder) || !Directory.Exists(mFramesFolder))
            {
                throw new InvalidOperationException(String.Format("Video capture device {0} is not attached: set {1} to a folder of frame images.", device, variable));
            }
        }

        #region Public Methods

        /// <summary>
        /// Opens the device: lists the frame files and starts the frame clock.
        /// </summary>
        /// <param name="frameRate">Frames per second.</param>
        /// <param name="width">Frame width in pixels.</param>
        /// <param name="height">Frame height in pixels.</param>
        public void Open(int frameRate, int width, int height)
        {
            if (frameRate <= 0 || width <= 0 || height <= 0)
            {
                throw new ArgumentException("Frame rate, width and height must be positive.");
            }

            List<string> frameFiles = new List<string>();
            foreach (string file in Directory.GetFiles(mFramesFolder))
            {
                if (Array.IndexOf(sImageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                {
                    frameFiles.Add(file);
                }
            }
            if (frameFiles.Count == 0)
            {
                throw new InvalidOperationException("Video capture device " + mDevice + " has no frame images in " + mFramesFolder + ".");
            }
            frameFiles.Sort(StringComparer.Ordinal);

            mFrameFiles = frameFiles.ToArray();
            mNextFrameIndex = 0;
            mWidth = width;
            mHeight = height;
            mFrameInterval = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / frameRate);
            mClock = Stopwatch.StartNew();
            mNextFrameTime = TimeSpan.Zero;
            mIsOpen = true;
        }

        /// <summary>
        /// Waits until the next frame is due and returns it.
        /// </summary>
        /// <returns>A new 24 bpp RGB bitmap of the opened size.</returns>
        public Bitmap WaitForFrame()
        {
            if (!mIsOpen)
            {
                throw new InvalidOperationException("The video capture device is not open.");
            }

            TimeSpan wait = mNextFrameTime - mClock.Elapsed;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
            // A late caller gets the frame now, and the clock restarts from here.
            TimeSpan now = mClock.Elapsed;
            mNextFrameTime = (mNextFrameTime + mFrameInterval > now) ? mNextFrameTime + mFrameInterval : now + mFrameInterval;

            string file = mFrameFiles[mNextFrameIndex];
            mNextFrameIndex = (mNextFrameIndex + 1) % mFrameFiles.Length;
            return ReadFrame(file);
        }

        /// <summary>
        /// Closes the device.
        /// </summary>
        public void Dispose()
        {
            mIsOpen = false;
            mFrameFiles = null;
        }

        #endregion

        #region Private Methods

        private Bitmap ReadFrame(string file)
        {
            Bitmap frame = new Bitmap(mWidth, mHeight, PixelFormat.Format24bppRgb);
            // The file is read into memory so it stays free for others to replace.
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(file)))
            using (Image image = Image.FromStream(stream))
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                graphics.DrawImage(image, new Rectangle(0, 0, mWidth, mHeight));
            }

            return frame;
        }

        #endregion
    }
}
