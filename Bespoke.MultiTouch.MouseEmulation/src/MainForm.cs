/*
 * Runs an FtirSurface and a MouseEmulator for the life of the form and uses the form itself as a
 * settings window that normally stays hidden behind the tray icon. Each control's change handler
 * passes its value to a property setter, which writes it both to the shared
 * Configuration.Surface.MouseEmulator section and to the running emulator, so edits take effect at
 * once. Showing the window copies the current configuration and loads it into the controls. OK
 * saves that configuration, Cancel sets the controls back from the copy, and Restore Defaults sets
 * them from the MouseEmulator defaults.
 */
using System;
using System.Windows.Forms;
using Bespoke.MultiTouch.Framework;

namespace Bespoke.MultiTouch.MouseEmulation
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Converts between the integer scroll trackbar and the float threshold, so trackbar values
        /// 10..100 map to 0.01..0.1 (for example, 50 / 1000 = 0.05).
        /// </summary>
        private static readonly float ScrollSpeedModulator = 1000f;

        private FtirSurface mFtirSurface;
        private MouseEmulator mMouseEmulator;
        /// <summary>
        /// Copy of the configuration taken each time the window becomes visible; Cancel restores
        /// from it.
        /// </summary>
        private MouseEmulatorElement mOriginalConfiguration;

        /// <summary>
        /// Each threshold property follows the same pattern: the setter updates both the
        /// configuration section and the live emulator, while the getter reads the control rather
        /// than the configuration.
        /// </summary>
        private bool SinglePointClickEnabled
        {
            set
            {
                Configuration.Surface.MouseEmulator.SinglePointClickEnabled = value;
                this.mMouseEmulator.SinglePointClickEnabled = value;
            }
            get { return this.mSinglePointClickEnabledCheckBox.Checked; }
        }

        private float SinglePointClickTimeThreshold
        {
            set
            {
                // The trackbar value is in milliseconds; 500 becomes a TimeSpan of 0.5 seconds.
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(value);
                Configuration.Surface.MouseEmulator.SinglePointClickTimeThreshold = timeSpan;
                this.mMouseEmulator.SinglePointClickTimeThreshold = timeSpan;
            }
            get { return this.mSinglePointClickTimeTrackBar.Value; }
        }

        private float ClickDistanceThreshold
        {
            set
            {
                Configuration.Surface.MouseEmulator.ClickDistanceThreshold = value;
                this.mMouseEmulator.ClickDistanceThreshold = value;
            }
            get { return this.mClickDistanceThresholdTrackBar.Value; }
        }

        private float ScrollSpeedThreshold
        {
            set
            {
                Configuration.Surface.MouseEmulator.ScrollSpeedThreshold = value;
                this.mMouseEmulator.ScrollSpeedThreshold = value;
            }
            get { return this.mScrollSpeedThresholdTrackBar.Value; }
        }

        public MainForm()
        {
            this.InitializeComponent();

            // If creating or starting the surface or emulator throws, the message is shown and the
            // form closes.
            try
            {
                this.mFtirSurface = new FtirSurface();
                this.mMouseEmulator = new MouseEmulator(this.mFtirSurface);

                this.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Multi-Touch Mouse Emulator");
                this.Close();
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Hiding the form on Load means the program starts with only the tray icon visible.
            this.Hide();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.mMouseEmulator.IsRunning)
            {
                this.Stop();
            }
            // Mono's NotifyIcon does not join the components container, so it is not disposed with
            // the form; left to its finalizer, it removes the tray icon at exit from the finalizer
            // thread, which hangs or crashes the program.
            this.mNotifyIcon.Dispose();
        }

        private void MainForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                MouseEmulatorElement configuration = Configuration.Surface.MouseEmulator;
                // The copy is taken before the controls are set, because each set fires a handler
                // that writes back into the live configuration object.
                this.mOriginalConfiguration = new MouseEmulatorElement(configuration);

                this.mSinglePointClickEnabledCheckBox.Checked = configuration.SinglePointClickEnabled;
                // TrackBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so
                // stored values must fit 200..2000 ms, 25..200, and 10..100 after scaling; the int
                // casts truncate fractions.
                this.mSinglePointClickTimeTrackBar.Value = (int)configuration.SinglePointClickTimeThreshold.TotalMilliseconds;
                this.mClickDistanceThresholdTrackBar.Value = (int)configuration.ClickDistanceThreshold;
                this.mScrollSpeedThresholdTrackBar.Value = (int)(configuration.ScrollSpeedThreshold * ScrollSpeedModulator);
            }
        }

        private void mSinglePointClickEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.SinglePointClickEnabled = this.mSinglePointClickEnabledCheckBox.Checked;

            // The time threshold controls are enabled only while single-point click is checked.
            this.mSinglePointClickTimeLabel.Enabled = this.mSinglePointClickEnabledCheckBox.Checked;
            this.mSinglePointClickTimeTrackBar.Enabled = this.mSinglePointClickEnabledCheckBox.Checked;
            this.mSinglePointClickTimeTextBox.Enabled = this.mSinglePointClickEnabledCheckBox.Checked;
        }

        private void mSinglePointClickTimeTrackBar_ValueChanged(object sender, EventArgs e)
        {
            this.SinglePointClickTimeThreshold = this.mSinglePointClickTimeTrackBar.Value;
            this.mSinglePointClickTimeTextBox.Text = this.mSinglePointClickTimeTrackBar.Value.ToString();
        }

        private void mClickDistanceThresholdTrackBar_ValueChanged(object sender, EventArgs e)
        {
            this.ClickDistanceThreshold = this.mClickDistanceThresholdTrackBar.Value;
            this.mClickDistanceThresholdTextBox.Text = this.mClickDistanceThresholdTrackBar.Value.ToString();
        }

        private void mScrollSpeedThresholdTrackBar_ValueChanged(object sender, EventArgs e)
        {
            // For example, a trackbar value of 35 gives 35 / 1000 = 0.035, which is applied and
            // shown in the read-only box.
            float value = this.mScrollSpeedThresholdTrackBar.Value / ScrollSpeedModulator;
            this.ScrollSpeedThreshold = value;
            this.mScrollSpeedThresholdTextBox.Text = value.ToString();
        }

        private void mOkButton_Click(object sender, EventArgs e)
        {
            // The values are already live, so OK only needs to persist them before hiding.
            Configuration.Save();
            this.Hide();
        }

        private void mCancelButton_Click(object sender, EventArgs e)
        {
            //restore original (currently-running) configuration
            this.mSinglePointClickEnabledCheckBox.Checked = this.mOriginalConfiguration.SinglePointClickEnabled;
            // Each assignment fires its change handler, which pushes the original value back into
            // the configuration and the emulator; a control whose value is unchanged fires
            // nothing, but its value already matches.
            this.mSinglePointClickTimeTrackBar.Value = (int)this.mOriginalConfiguration.SinglePointClickTimeThreshold.TotalMilliseconds;
            this.mClickDistanceThresholdTrackBar.Value = (int)this.mOriginalConfiguration.ClickDistanceThreshold;
            this.mScrollSpeedThresholdTrackBar.Value = (int)(this.mOriginalConfiguration.ScrollSpeedThreshold * ScrollSpeedModulator);

            this.Hide();
        }

        private void mRestoreDefaultsButton_Click(object sender, EventArgs e)
        {
            // Only the controls are set here; their handlers apply the defaults live, and nothing
            // is saved until OK.
            this.mSinglePointClickEnabledCheckBox.Checked = true;
            this.mSinglePointClickTimeTrackBar.Value = (int) MouseEmulator.DefaultSinglePointClickTimeThreshold.TotalMilliseconds;
            this.mClickDistanceThresholdTrackBar.Value = (int)MouseEmulator.DefaultClickDistanceThreshold;
            this.mScrollSpeedThresholdTrackBar.Value = (int)(MouseEmulator.DefaultScrollSpeedThreshold * ScrollSpeedModulator);
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Minimizing sends the window back to the tray instead of the taskbar.
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.Hide();
            }
        }

        private void mNotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            // Show raises VisibleChanged, which takes a new copy of the configuration and reloads
            // the controls. The state is restored first: Mono raises no VisibleChanged when a form
            // still minimized is shown.
            this.WindowState = FormWindowState.Normal;
            this.Show();
        }

        private void mMultiTouchMouseEmulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Normal;
            this.Show();
        }

        private void mPauseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Pause();
        }

        private void mStopMouseEmulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Stop();
        }

        private void mAboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var aboutbox = new AboutBox())
            {
                aboutbox.ShowDialog();
            }
        }

        private void mExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Start()
        {
            // The surface is started before the emulator, and Stop undoes them in the reverse
            // order.
            this.mFtirSurface.Start();
            this.mMouseEmulator.Start();
        }

        private void Stop()
        {
            // When the emulator is running, this stops it and the surface, relabels the menu item
            // to Start and disables Pause; otherwise it starts them again, relabels the item to Stop
            // and enables Pause.
            if (this.mMouseEmulator.IsRunning)
            {
                this.mMouseEmulator.Stop();
                this.mFtirSurface.Stop();
                this.mStopMouseEmulationToolStripMenuItem.Text = "&Start Mouse Emulation";
                this.mPauseToolStripMenuItem.Enabled = false;
            }
            else
            {
                this.Start();
                this.mStopMouseEmulationToolStripMenuItem.Text = "&Stop Mouse Emulation";
                this.mPauseToolStripMenuItem.Enabled = true;
            }
        }

        private void Pause()
        {
            // The menu text always names the action the next click will take.
            if (this.mMouseEmulator.IsPaused)
            {
                this.mMouseEmulator.Resume();
                this.mPauseToolStripMenuItem.Text = "&Pause Mouse Emulation";
            }
            else
            {
                this.mMouseEmulator.Pause();
                this.mPauseToolStripMenuItem.Text = "&Resume Mouse Emulation";
            }
        }
    }
}
