/*
 * Test helper: watches the X display the tests run on (Xvfb) through its own Xlib connection. It
 * reads the pointer position and collects the button and key events that reach a window of its
 * own, raised over the whole screen so that no other window takes the input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Bespoke.MultiTouch.MouseEmulation.Tests
{
    /// <summary>
    /// One button or key event seen on the root window.
    /// </summary>
    public class XInput
    {
        public const int KeyPress = 2;
        public const int KeyRelease = 3;
        public const int ButtonPress = 4;
        public const int ButtonRelease = 5;
        public const uint ShiftMask = 1;
        public const uint AltMask = 8;

        public int Type;
        public uint Detail;
        public uint State;
        public int X;
        public int Y;

        public override string ToString()
        {
            return String.Format("type {0} detail {1} state {2} at {3},{4}", Type, Detail, State, X, Y);
        }
    }

    /// <summary>
    /// An Xlib connection that observes the pointer and the input reaching the screen.
    /// </summary>
    public sealed class XDisplay : IDisposable
    {
        private const long KeyPressMask = 1, KeyReleaseMask = 2, ButtonPressMask = 4, ButtonReleaseMask = 8;

        private IntPtr mDisplay;
        private IntPtr mRoot;
        private IntPtr mWindow;
        private IntPtr mEvent;

        public XDisplay()
        {
            mDisplay = XOpenDisplay(IntPtr.Zero);
            if (mDisplay == IntPtr.Zero)
            {
                throw new InvalidOperationException("No X display: run the tests under xvfb-run.");
            }
            mRoot = XDefaultRootWindow(mDisplay);
            mEvent = Marshal.AllocHGlobal(192);
            mWindow = XCreateSimpleWindow(mDisplay, mRoot, 0, 0, (uint)XDisplayWidth(mDisplay, 0), (uint)XDisplayHeight(mDisplay, 0), 0, IntPtr.Zero, IntPtr.Zero);
            XSelectInput(mDisplay, mWindow, (IntPtr)(KeyPressMask | KeyReleaseMask | ButtonPressMask | ButtonReleaseMask));
            XMapRaised(mDisplay, mWindow);
            // Keys go to the window under the pointer, as on a desktop without a focused window.
            XSetInputFocus(mDisplay, (IntPtr)1, 1, IntPtr.Zero);
            XSync(mDisplay, false);
        }

        /// <summary>
        /// Gets the keycode of a keysym (e.g. 0xff09 Tab, 0xffe9 Alt_L).
        /// </summary>
        public uint KeyCode(int keySym)
        {
            return XKeysymToKeycode(mDisplay, (IntPtr)keySym);
        }

        /// <summary>
        /// Gets the pointer position on the screen.
        /// </summary>
        public System.Drawing.Point Pointer
        {
            get
            {
                IntPtr root, child;
                int x, y, windowX, windowY;
                uint mask;
                XQueryPointer(mDisplay, mRoot, out root, out child, out x, out y, out windowX, out windowY, out mask);
                return new System.Drawing.Point(x, y);
            }
        }

        /// <summary>
        /// Collects events until done says so or the timeout passes.
        /// </summary>
        public List<XInput> Collect(TimeSpan timeout, Func<List<XInput>, bool> done)
        {
            List<XInput> inputs = new List<XInput>();
            Stopwatch clock = Stopwatch.StartNew();
            while (!done(inputs) && clock.Elapsed < timeout)
            {
                while (XPending(mDisplay) > 0)
                {
                    XNextEvent(mDisplay, mEvent);
                    // XKeyEvent and XButtonEvent share this layout on LP64.
                    inputs.Add(new XInput
                    {
                        Type = Marshal.ReadInt32(mEvent, 0),
                        X = Marshal.ReadInt32(mEvent, 72),
                        Y = Marshal.ReadInt32(mEvent, 76),
                        State = (uint)Marshal.ReadInt32(mEvent, 80),
                        Detail = (uint)Marshal.ReadInt32(mEvent, 84)
                    });
                }
                Thread.Sleep(10);
            }
            return inputs;
        }

        public void Dispose()
        {
            if (mDisplay != IntPtr.Zero)
            {
                XCloseDisplay(mDisplay);
                Marshal.FreeHGlobal(mEvent);
                mDisplay = IntPtr.Zero;
            }
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XDisplayWidth(IntPtr display, int screen);

        [DllImport("libX11.so.6")]
        private static extern int XDisplayHeight(IntPtr display, int screen);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint borderWidth, IntPtr border, IntPtr background);

        [DllImport("libX11.so.6")]
        private static extern int XMapRaised(IntPtr display, IntPtr window);

        [DllImport("libX11.so.6")]
        private static extern int XSelectInput(IntPtr display, IntPtr window, IntPtr eventMask);

        [DllImport("libX11.so.6")]
        private static extern int XSetInputFocus(IntPtr display, IntPtr focus, int revertTo, IntPtr time);

        [DllImport("libX11.so.6")]
        private static extern int XSync(IntPtr display, bool discard);

        [DllImport("libX11.so.6")]
        private static extern int XPending(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XNextEvent(IntPtr display, IntPtr xEvent);

        [DllImport("libX11.so.6")]
        private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keySym);

        [DllImport("libX11.so.6")]
        private static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child, out int rootX, out int rootY, out int windowX, out int windowY, out uint mask);
    }
}
