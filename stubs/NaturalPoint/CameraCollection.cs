/*
 * Stand-in for NaturalPoint's camera collection (the COM class NPCameraCollectionClass). No TrackIR
 * camera can be had here, so each camera plays a file of head poses: the environment variable
 * NATURALPOINT_POSES names the files, separated by the path separator (':' on Linux), one camera
 * per file in that order. See Camera for the file format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using OptiTrack;

namespace NaturalPoint
{
    /// <summary>
    /// The cameras named by NATURALPOINT_POSES.
    /// </summary>
    public class CameraCollection : NPCameraCollection
    {
        // The environment variable naming the pose files.
        private const string PosesVariable = "NATURALPOINT_POSES";

        private List<Camera> mCameras = new List<Camera>();

        /// <summary>
        /// Raised by Enum for each camera whose pose file is no longer named.
        /// </summary>
        public event _INPCameraCollectionEvents_DeviceRemovalEventHandler DeviceRemoval;

        /// <summary>
        /// Raised by Enum for each camera whose pose file is newly named.
        /// </summary>
        public event _INPCameraCollectionEvents_DeviceArrivalEventHandler DeviceArrival;

        /// <summary>
        /// Raised by Synchronize with the group (0) and the frame id the cameras continue from.
        /// </summary>
        public event _INPCameraCollectionEvents_FrameAvailableIdEventHandler FrameAvailableId;

        /// <summary>
        /// Finds the cameras: one for each file NATURALPOINT_POSES names. Cameras already found keep
        /// their place in the file they play.
        /// </summary>
        public void Enum()
        {
            string variable = Environment.GetEnvironmentVariable(PosesVariable);
            string[] paths = (String.IsNullOrEmpty(variable) ? new string[0] : variable.Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries));

            List<Camera> cameras = new List<Camera>();
            foreach (string path in paths)
            {
                string fullPath = Path.GetFullPath(path);
                Camera camera = mCameras.Find(delegate(Camera known) { return known.PoseFile == fullPath; });
                cameras.Add(camera ?? new Camera(fullPath));
            }

            List<Camera> previous = mCameras;
            mCameras = cameras;
            foreach (Camera camera in previous)
            {
                if (cameras.Contains(camera) == false && DeviceRemoval != null)
                {
                    DeviceRemoval(camera);
                }
            }
            foreach (Camera camera in cameras)
            {
                if (previous.Contains(camera) == false && DeviceArrival != null)
                {
                    DeviceArrival(camera);
                }
            }
        }

        /// <summary>
        /// Gets the camera at an index.
        /// </summary>
        /// <param name="a_vlIndex">The index, from 0.</param>
        /// <returns>The camera.</returns>
        public NPCamera Item(int a_vlIndex)
        {
            if (a_vlIndex < 0 || a_vlIndex >= mCameras.Count)
            {
                throw new ArgumentOutOfRangeException("a_vlIndex", a_vlIndex, "No camera at this index; " + PosesVariable + " names " + mCameras.Count + " pose file(s) (call Enum after setting it).");
            }
            return mCameras[a_vlIndex];
        }

        /// <summary>
        /// Lets every camera continue from the same frame id: the highest one given so far.
        /// </summary>
        public void Synchronize()
        {
            int frameId = 0;
            foreach (Camera camera in mCameras)
            {
                frameId = Math.Max(frameId, camera.FrameId);
            }
            foreach (Camera camera in mCameras)
            {
                camera.FrameId = frameId;
            }
            if (FrameAvailableId != null)
            {
                FrameAvailableId(0, frameId);
            }
        }

        /// <summary>
        /// Enumerates the cameras.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return mCameras.GetEnumerator();
        }
    }
}
