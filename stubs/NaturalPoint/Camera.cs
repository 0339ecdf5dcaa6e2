/*
 * Stand-in for NaturalPoint's TrackIR camera (the COM class NPCameraClass). Instead of seeing the
 * LEDs of a TrackClip the camera reads head poses from a text file, one frame per line:
 *
 *     X Y Z Yaw Pitch Roll
 *
 * six numbers (invariant culture, '.' for decimals) separated by spaces or tabs; blank lines and
 * lines starting with '#' are skipped. Each GetFrame takes the next line; when the file has no
 * further line GetFrame waits up to its timeout for one to be appended, then gives null (no new
 * frame), so a try can append poses while the camera runs. Close and Open again start over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using OptiTrack;

namespace NaturalPoint
{
    /// <summary>
    /// A camera playing a file of head poses.
    /// </summary>
    public class Camera : NPCamera
    {
        // NaturalPoint's NP_OPTION values the stand-in gives meaning to.
        private const int ThresholdOption = 5;
        private const int VideoTypeOption = 48;
        private const int LEDCount = 4;

        private string mPoseFile;
        private StreamReader mReader;
        private int mLineNumber;
        private bool mIsStarted;
        private int mFrameId;
        private CameraFrame mLastFrame;
        private Dictionary<int, object> mOptions = new Dictionary<int, object>();
        private bool[] mLEDs = new bool[LEDCount];

        /// <summary>
        /// Raised when GetFrame takes a new frame, before it returns it.
        /// </summary>
        public event _INPCameraEvents_FrameAvailableEventHandler FrameAvailable;

        /// <summary>
        /// Raised when GetFrame takes a new frame, with the group (0) and the frame id.
        /// </summary>
        public event _INPCameraEvents_FrameAvailableIdCameraEventHandler FrameAvailableIdCamera;

        /// <summary>
        /// The switches of a SmartNav; a TrackIR camera has none, so it is never raised.
        /// </summary>
        public event _INPCameraEvents_SwitchChangeEventHandler SwitchChange;

        /// <summary>
        /// Creates a camera playing a pose file.
        /// </summary>
        /// <param name="poseFile">The full path of the pose file.</param>
        public Camera(string poseFile)
        {
            mPoseFile = poseFile;
            mOptions[ThresholdOption] = 100;
            mOptions[VideoTypeOption] = 0;
        }

        /// <summary>
        /// Gets the full path of the pose file.
        /// </summary>
        internal string PoseFile
        {
            get { return mPoseFile; }
        }

        /// <summary>
        /// Gets or sets the id of the last frame given; the next frame gets the id after it.
        /// </summary>
        internal int FrameId
        {
            get { return mFrameId; }
            set { mFrameId = value; }
        }

        /// <summary>
        /// Opens the pose file, at its first line.
        /// </summary>
        public void Open()
        {
            if (mReader != null)
            {
                return;
            }
            if (File.Exists(mPoseFile) == false)
            {
                throw new FileNotFoundException("The camera's pose file does not exist.", mPoseFile);
            }
            mReader = new StreamReader(new FileStream(mPoseFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
            mLineNumber = 0;
        }

        /// <summary>
        /// Closes the pose file.
        /// </summary>
        public void Close()
        {
            mIsStarted = false;
            if (mReader != null)
            {
                mReader.Dispose();
                mReader = null;
            }
        }

        /// <summary>
        /// Starts giving frames.
        /// </summary>
        public void Start()
        {
            if (mReader == null)
            {
                throw new InvalidOperationException("The camera is not open.");
            }
            mIsStarted = true;
        }

        /// <summary>
        /// Stops giving frames.
        /// </summary>
        public void Stop()
        {
            mIsStarted = false;
        }

        /// <summary>
        /// Takes the next pose of the file as a new frame.
        /// </summary>
        /// <param name="lTimeout">Milliseconds to wait for a pose to be appended when the file has none left.</param>
        /// <returns>The frame, or null when no pose came.</returns>
        public NPCameraFrame GetFrame(int lTimeout)
        {
            if (mIsStarted == false)
            {
                throw new InvalidOperationException("The camera is not started.");
            }

            Stopwatch waited = Stopwatch.StartNew();
            double[] pose = ReadPose();
            while (pose == null && waited.ElapsedMilliseconds < lTimeout)
            {
                Thread.Sleep(1);
                pose = ReadPose();
            }
            if (pose == null)
            {
                return null;
            }

            mFrameId++;
            mLastFrame = new CameraFrame(mFrameId, pose);
            if (FrameAvailable != null)
            {
                FrameAvailable(this);
            }
            if (FrameAvailableIdCamera != null)
            {
                FrameAvailableIdCamera(this, 0, mFrameId);
            }
            return mLastFrame;
        }

        /// <summary>
        /// Gets the last frame taken, if it has this id and is not freed.
        /// </summary>
        public NPCameraFrame GetFrameById(int Id)
        {
            if (mLastFrame != null && mLastFrame.Id == Id && mLastFrame.IsFreed == false)
            {
                return mLastFrame;
            }
            return null;
        }

        /// <summary>
        /// Forgets the last frame taken, so GetFrameById no longer finds it.
        /// </summary>
        public void ResetTrackedObject()
        {
            mLastFrame = null;
        }

        /// <summary>
        /// Turns an LED on or off.
        /// </summary>
        public void SetLED(int lLED, bool fOn)
        {
            mLEDs[lLED] = fOn;
        }

        /// <summary>
        /// Gets a camera option (NaturalPoint's NP_OPTION values).
        /// </summary>
        public object GetOption(int lOption)
        {
            return mOptions[lOption];
        }

        /// <summary>
        /// Sets a camera option (NaturalPoint's NP_OPTION values).
        /// </summary>
        public void SetOption(int lOption, object Val)
        {
            mOptions[lOption] = Val;
        }

        /// <summary>
        /// Turns the grayscale video mode on or off (the NP_OPTION_VIDEO_TYPE option).
        /// </summary>
        public void SetVideo(bool fOn)
        {
            mOptions[VideoTypeOption] = (fOn ? 1 : 0);
        }

        /// <summary>
        /// Draws a frame into a window given by its Windows handle; there are no Windows windows here.
        /// </summary>
        public void DrawFrame(NPCameraFrame pFrame, int hwnd)
        {
            throw new PlatformNotSupportedException("DrawFrame draws into a Windows window handle.");
        }

        /// <summary>
        /// Writes the picture of a frame into a buffer; the frames of this camera have no picture.
        /// </summary>
        public void GetFrameImage(NPCameraFrame pFrame, int PixelWidth, int PixelHeight, int ByteSpan, int BitsPerPixel, ref byte Buffer)
        {
            throw new NotSupportedException("The stand-in camera gives no frame pictures.");
        }

        #region Private Methods

        /// <summary>
        /// Reads the next pose line, or null when the file has none now.
        /// </summary>
        private double[] ReadPose()
        {
            string line;
            while ((line = mReader.ReadLine()) != null)
            {
                mLineNumber++;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length != 6)
                {
                    throw new FormatException(mPoseFile + ":" + mLineNumber + ": a pose is six numbers (X Y Z Yaw Pitch Roll).");
                }
                double[] pose = new double[6];
                for (int index = 0; index < 6; index++)
                {
                    if (Double.TryParse(fields[index], NumberStyles.Float, CultureInfo.InvariantCulture, out pose[index]) == false)
                    {
                        throw new FormatException(mPoseFile + ":" + mLineNumber + ": '" + fields[index] + "' is not a number.");
                    }
                }
                return pose;
            }
            return null;
        }

        #endregion
    }
}
