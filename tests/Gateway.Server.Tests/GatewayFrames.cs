/*
 * Frames for the camera stand-in while a gateway test runs: one file in a folder of its own that is
 * replaced as a whole, dark or with bright squares (the blobs the surface finds), plus waiting helpers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using Bespoke.Common.Net;
using Bespoke.Common.Osc;
using Bespoke.MultiTouch.Framework;
using Bespoke.MultiTouch.Framework.Gateway.Osc;

namespace GatewayTests
{
    public class GatewayFrames
    {
        public static readonly Point[] Two = { new Point(20, 20), new Point(80, 60) };
        public static readonly Point[] Three = { new Point(20, 20), new Point(80, 60), new Point(130, 100) };
        public static readonly Point[] None = new Point[0];

        private readonly string mFolder;

        /// <summary>
        /// Points the camera stand-in at a new folder showing a dark frame, at a small size.
        /// </summary>
        public GatewayFrames(string name)
        {
            mFolder = Path.Combine(Path.GetTempPath(), "Gateway.Tests", name);
            Directory.CreateDirectory(mFolder);
            Show(None);
            Environment.SetEnvironmentVariable("CAMERA_FRAMES", mFolder);
            Configuration.Surface.Video.Width = 160;
            Configuration.Surface.Video.Height = 120;
        }

        /// <summary>
        /// Replaces the frame with one showing an 8 x 8 bright square at each centre.
        /// </summary>
        public void Show(Point[] centres)
        {
            string file = Path.Combine(mFolder, "next.tmp");
            using (Bitmap frame = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.Clear(Color.Black);
                foreach (Point centre in centres)
                {
                    graphics.FillRectangle(Brushes.White, centre.X - 4, centre.Y - 4, 8, 8);
                }
                frame.Save(file, ImageFormat.Png);
            }
            string frameFile = Path.Combine(mFolder, "frame.png");
            if (File.Exists(frameFile))
            {
                File.Replace(file, frameFile, null);
            }
            else
            {
                File.Move(file, frameFile);
            }
        }

        /// <summary>
        /// Starts the transmitter and waits until its surface has captured the background.
        /// </summary>
        public static void StartAndWaitForSurface(Transmitter transmitter)
        {
            ManualResetEvent processing = new ManualResetEvent(false);
            transmitter.FtirSurface.FtirFrameReceived += delegate { processing.Set(); };
            transmitter.Start();
            Xunit.Assert.True(processing.WaitOne(20000), "the surface processes frames");
        }

        /// <summary>
        /// Shows the squares and waits until the receiver holds as many points.
        /// </summary>
        public void ShowAndExpect(Receiver receiver, Point[] centres)
        {
            Show(centres);
            DateTime deadline = DateTime.Now.AddSeconds(8);
            while (receiver.CurrentFtirPoints.Count != centres.Length && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
            Xunit.Assert.Equal(centres.Length, receiver.CurrentFtirPoints.Count);
        }

        /// <summary>
        /// Shows the squares and checks that nothing reaches the port on this machine for a while.
        /// </summary>
        public void ShowAndExpectSilence(int port, Point[] centres)
        {
            int received = 0;
            OscServer listener = new OscServer(IPAddress.Any, port, null, TransmissionType.Both);
            listener.RegisterMethod(Transmitter.PointMethod);
            listener.RegisterMethod(Transmitter.AliveMethod);
            listener.MessageReceived += delegate { Interlocked.Increment(ref received); };
            listener.Start();
            try
            {
                Show(centres);
                Thread.Sleep(1500);
            }
            finally
            {
                listener.Stop();
            }
            Xunit.Assert.Equal(0, received);
        }
    }
}
