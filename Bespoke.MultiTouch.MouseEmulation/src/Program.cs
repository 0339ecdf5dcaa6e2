/*
 * The program's start: runs MainForm, which sits in the tray, on the Windows Forms message loop.
 */
using System;
using System.Windows.Forms;

namespace Bespoke.MultiTouch.MouseEmulation
{
    /// <summary>
    /// Holds the entry point of the mouse emulator.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Runs the main form until it closes; a form that closed while starting (its message
        /// shown) is disposed and is not run.
        /// </summary>
        [STAThread]
        static void Main()
        {
            MainForm mainForm = new MainForm();
            if (!mainForm.IsDisposed)
            {
                Application.Run(mainForm);
            }
        }
    }
}
