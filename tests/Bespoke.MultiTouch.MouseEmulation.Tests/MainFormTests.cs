/*
 * The tray program's main form: it starts hidden and moves the pointer from touches (not while
 * paused, and again after Stop and Start), and its
 * settings window keeps (OK), restores (Cancel) or resets (Restore Defaults) the mouseEmulator
 * settings. When the surface cannot be created, the program shows the message and ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Bespoke.MultiTouch.Framework;
using Xunit;
using static Bespoke.MultiTouch.MouseEmulation.Tests.TouchSurface;

namespace Bespoke.MultiTouch.MouseEmulation.Tests
{
    [Collection("X display")]
    public sealed class MainFormTests : IDisposable
    {
        private MainForm mForm;

        public MainFormTests()
        {
            Reset();
            WriteFrames(new List<Rectangle[]>());
        }

        public void Dispose()
        {
            if (mForm != null)
            {
                mForm.Close();
                mForm.Dispose();
                Application.DoEvents();
            }
            Reset();
        }

        private T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mForm);
        }

        /// <summary>
        /// Starts the program's form as Application.Run does (showing it and handling its messages).
        /// </summary>
        private void StartForm()
        {
            mForm = new MainForm();
            mForm.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Starts the form and opens the settings from the tray menu.
        /// </summary>
        private void OpenSettings()
        {
            StartForm();
            Field<ToolStripMenuItem>("mMultiTouchMouseEmulationToolStripMenuItem").PerformClick();
        }

        [Fact]
        public void StartsHiddenInTheTrayAndMovesThePointerFromTouches()
        {
            Rectangle finger = Finger(100, 70);
            WriteFrames(new List<Rectangle[]> { new[] { finger }, new[] { finger } });

            StartForm();

            Assert.False(mForm.Visible);
            Assert.True(Field<NotifyIcon>("mNotifyIcon").Visible);
            using (XDisplay display = new XDisplay())
            {
                display.Collect(TimeSpan.FromSeconds(20), delegate { return display.Pointer == ScreenCenter(finger); });
                Assert.Equal(ScreenCenter(finger), display.Pointer);

                // Paused, the pointer stays where it was put while the touches replay.
                Field<ToolStripMenuItem>("mPauseToolStripMenuItem").PerformClick();
                InputManager.MouseMove(0, 0);
                display.Collect(TimeSpan.FromSeconds(3), delegate { return display.Pointer != Point.Empty; });
                Assert.Equal(Point.Empty, display.Pointer);

                // Stop, then Start again: the pointer follows the touches again.
                Field<ToolStripMenuItem>("mStopMouseEmulationToolStripMenuItem").PerformClick();
                Field<ToolStripMenuItem>("mStopMouseEmulationToolStripMenuItem").PerformClick();
                display.Collect(TimeSpan.FromSeconds(20), delegate { return display.Pointer == ScreenCenter(finger); });
                Assert.Equal(ScreenCenter(finger), display.Pointer);
            }
        }

        [Fact]
        public void WithoutASettingsFileTheProgramShowsTheMessageAndEnds()
        {
            File.Delete(ConfigFile);

            // The message box is modal: xdotool presses its OK once it shows.
            using (Process answer = Process.Start("xdotool", "search --sync --onlyvisible --name \"^Multi-Touch Mouse Emulator$\" windowfocus key Return"))
            {
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
                answer.WaitForExit();
            }
        }

        [Fact]
        public void OkSavesTheChangedSettingsToTheFile()
        {
            OpenSettings();
            Field<TrackBar>("mClickDistanceThresholdTrackBar").Value = 120;
            Field<CheckBox>("mSinglePointClickEnabledCheckBox").Checked = false;

            Field<Button>("mOkButton").PerformClick();

            Assert.False(mForm.Visible);
            XmlDocument saved = new XmlDocument();
            saved.Load(ConfigFile);
            XmlNode mouseEmulator = saved.SelectSingleNode("surface/mouseEmulator");
            Assert.Equal("120", mouseEmulator.Attributes["clickDistanceThreshold"].Value);
            Assert.Equal("False", mouseEmulator.Attributes["singlePointClickEnabled"].Value);
        }

        [Fact]
        public void CancelRestoresTheSettingsShownWhenOpened()
        {
            OpenSettings();
            Field<TrackBar>("mSinglePointClickTimeTrackBar").Value = 1500;
            Field<TrackBar>("mScrollSpeedThresholdTrackBar").Value = 80;
            Assert.Equal(0.08f, Configuration.Surface.MouseEmulator.ScrollSpeedThreshold);

            Field<Button>("mCancelButton").PerformClick();

            Assert.False(mForm.Visible);
            Assert.Equal(TimeSpan.FromMilliseconds(500), Configuration.Surface.MouseEmulator.SinglePointClickTimeThreshold);
            Assert.Equal(0.025f, Configuration.Surface.MouseEmulator.ScrollSpeedThreshold);
        }

        [Fact]
        public void RestoreDefaultsSetsTheMouseEmulatorDefaults()
        {
            OpenSettings();
            Field<TrackBar>("mClickDistanceThresholdTrackBar").Value = 50;
            Field<CheckBox>("mSinglePointClickEnabledCheckBox").Checked = false;

            Field<Button>("mRestoreDefaultsButton").PerformClick();

            MouseEmulatorElement settings = Configuration.Surface.MouseEmulator;
            Assert.Equal(MouseEmulator.DefaultClickDistanceThreshold, settings.ClickDistanceThreshold);
            Assert.True(settings.SinglePointClickEnabled);
            Assert.Equal(200, Field<TrackBar>("mClickDistanceThresholdTrackBar").Value);
        }
    }
}
