/*
 * Polls a NaturalPoint TrackIR camera through the OptiTrack interop: the first camera of the camera
 * collection is opened and started, and each Update takes its newest frame and updates the head
 * vector from it, whose X, Y, Z, Yaw, Pitch and Roll are the head pose.
 * The camera collection and the vector are NaturalPoint's COM classes, unless the environment
 * variable named by DeviceVariable names an assembly whose classes stand in for them.
 */
using System;
using System.IO;
using System.Reflection;
using OptiTrack;

namespace Bespoke.Common.TrackIR
{
    /// <summary>
    /// Head tracking with a NaturalPoint TrackIR camera.
    /// </summary>
    public class TrackIR
    {
        #region Enums

        /// <summary>
        /// The LEDs of the camera, numbered as NaturalPoint's NP_LED values.
        /// </summary>
        public enum LED
        {
            /// <summary>The first LED.</summary>
            One = 0,

            /// <summary>The second LED.</summary>
            Two = 1,

            /// <summary>The third LED.</summary>
            Three = 2,

            /// <summary>The fourth LED.</summary>
            Four = 3
        }

        #endregion

        /// <summary>
        /// The environment variable naming the assembly (name or file) of classes standing in for the
        /// NaturalPoint camera classes; when it is not set the COM classes are used.
        /// </summary>
        public static readonly string DeviceVariable = "BESPOKE_TRACKIR_DEVICE";

        #region Private Fields

        // NaturalPoint's NP_OPTION_THRESHOLD camera option.
        private const int ThresholdOption = 5;

        private NPCameraCollection mCameraCollection;
        private NPCamera mCamera;
        private NPVector mHeadVector;
        private bool mIsStarted;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the vector that computes the head pose from the camera's frames; resetting it
        /// recentres the pose on the current head position.
        /// </summary>
        public NPVector HeadVector
        {
            get
            {
                return mHeadVector;
            }
        }

        /// <summary>
        /// Gets the head's sideways position.
        /// </summary>
        public double X
        {
            get
            {
                return Convert.ToDouble(Pose.X);
            }
        }

        /// <summary>
        /// Gets the head's vertical position.
        /// </summary>
        public double Y
        {
            get
            {
                return Convert.ToDouble(Pose.Y);
            }
        }

        /// <summary>
        /// Gets the head's position towards or away from the camera.
        /// </summary>
        public double Z
        {
            get
            {
                return Convert.ToDouble(Pose.Z);
            }
        }

        /// <summary>
        /// Gets the head's turn left or right.
        /// </summary>
        public double Yaw
        {
            get
            {
                return Convert.ToDouble(Pose.Yaw);
            }
        }

        /// <summary>
        /// Gets the head's tilt up or down.
        /// </summary>
        public double Pitch
        {
            get
            {
                return Convert.ToDouble(Pose.Pitch);
            }
        }

        /// <summary>
        /// Gets the head's tilt to the side.
        /// </summary>
        public double Roll
        {
            get
            {
                return Convert.ToDouble(Pose.Roll);
            }
        }

        /// <summary>
        /// Gets or sets the brightness threshold below which the camera ignores light.
        /// </summary>
        public int LightFilterThreshold
        {
            get
            {
                return Convert.ToInt32(mCamera.GetOption(ThresholdOption));
            }
            set
            {
                mCamera.SetOption(ThresholdOption, value);
            }
        }

        /// <summary>
        /// Gets the head vector's pose properties.
        /// </summary>
        private INPVector2 Pose
        {
            get
            {
                return (INPVector2)mHeadVector;
            }
        }

        #endregion

        /// <summary>
        /// Finds the first camera of the camera collection and creates the head vector.
        /// </summary>
        public TrackIR()
        {
            mCameraCollection = CreateDevice<NPCameraCollection>(typeof(NPCameraCollectionClass));
            mCameraCollection.Enum();
            mCamera = mCameraCollection.Item(0);
            if (mCamera == null)
            {
                throw new InvalidOperationException("No TrackIR camera found.");
            }
            mHeadVector = CreateDevice<NPVector>(typeof(NPVectorClass));
        }

        /// <summary>
        /// Opens and starts the camera.
        /// </summary>
        public void Start()
        {
            mCamera.Open();
            mCamera.Start();
            mIsStarted = true;
        }

        /// <summary>
        /// Stops and closes the camera.
        /// </summary>
        public void Stop()
        {
            if (mIsStarted)
            {
                mIsStarted = false;
                mCamera.Stop();
                mCamera.Close();
            }
        }

        /// <summary>
        /// Takes the camera's newest frame and updates the head vector from it.
        /// </summary>
        /// <returns>The frame, which the caller frees; null when the camera is not started or has no new frame.</returns>
        public NPCameraFrame Update()
        {
            if (mIsStarted == false)
            {
                return null;
            }

            NPCameraFrame frame = mCamera.GetFrame(0);
            if (frame != null)
            {
                mHeadVector.Update(mCamera, frame);
            }

            return frame;
        }

        /// <summary>
        /// Draws a frame of the camera into a window.
        /// </summary>
        /// <param name="frame">The frame to draw.</param>
        /// <param name="handle">The handle of the window.</param>
        public void DrawFrame(NPCameraFrame frame, int handle)
        {
            Assert.ParamIsNotNull("frame", frame);
            mCamera.DrawFrame(frame, handle);
        }

        /// <summary>
        /// Turns one of the camera's LEDs on or off.
        /// </summary>
        /// <param name="led">The LED.</param>
        /// <param name="enabled">true to turn it on.</param>
        public void SetLED(LED led, bool enabled)
        {
            mCamera.SetLED((int)led, enabled);
        }

        #region Private Methods

        /// <summary>
        /// Creates one of the camera objects: the COM class, or the class of the assembly named by
        /// DeviceVariable that implements the same interface.
        /// </summary>
        private static T CreateDevice<T>(Type comClass)
        {
            string deviceAssembly = Environment.GetEnvironmentVariable(DeviceVariable);
            if (String.IsNullOrEmpty(deviceAssembly))
            {
                return (T)Activator.CreateInstance(comClass);
            }

            Assembly assembly = (File.Exists(deviceAssembly) ? Assembly.LoadFrom(Path.GetFullPath(deviceAssembly)) : Assembly.Load(deviceAssembly));
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (type.IsClass && type.IsAbstract == false && typeof(T).IsAssignableFrom(type))
                {
                    return (T)Activator.CreateInstance(type);
                }
            }

            throw new TypeLoadException(deviceAssembly + " holds no class implementing " + typeof(T).FullName + ".");
        }

        #endregion
    }
}
