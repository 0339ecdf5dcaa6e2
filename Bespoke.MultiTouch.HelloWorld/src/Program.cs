/*
 * Starts an FtirSurface, prints each received frame's point count, and stops the surface once a
 * key is pressed.
 */
using Bespoke.MultiTouch.Framework;
using System;
using System.Linq;

namespace Bespoke.MultiTouch.HelloWorld
{
    class Program
    {
        static FtirSurface mFtirSurface;

        static void Main(string[] args)
        {
            mFtirSurface = new FtirSurface();

            // Attached before Start so that frames raised once the surface starts reach the
            // handler.
            mFtirSurface.FtirFrameReceived += new FtirSurface.FtirFrameReceivedHandler(mFtirSurface_FtirFrameReceived);

            mFtirSurface.Start();

            Console.ReadKey();

            mFtirSurface.Stop();
        }

        static void mFtirSurface_FtirFrameReceived(object sender, FtirFrameReceivedEventArgs e)
        {
            // Clearing on every frame leaves only the latest frame's count on screen.
            Console.Clear();
            Console.WriteLine("Press any key to exit:");
            Console.Write("Ftir Points: " + e.Frame.FtirPoints.Count);
        }
    }
}
