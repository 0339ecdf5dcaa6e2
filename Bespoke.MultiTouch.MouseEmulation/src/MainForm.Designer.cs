namespace Bespoke.MultiTouch.MouseEmulation
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.mContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mMultiTouchMouseEmulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mPauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mStopMouseEmulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mAboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mSinglePointClickTimeLabel = new System.Windows.Forms.Label();
            this.mSinglePointClickTimeTrackBar = new System.Windows.Forms.TrackBar();
            this.mSinglePointClickEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.mSinglePointClickTimeTextBox = new System.Windows.Forms.TextBox();
            this.mClickDistanceThresholdTextBox = new System.Windows.Forms.TextBox();
            this.mClickDistanceThresholdTrackBar = new System.Windows.Forms.TrackBar();
            this.mClickDistanceThresholdLabel = new System.Windows.Forms.Label();
            this.mScrollSpeedThresholdTextBox = new System.Windows.Forms.TextBox();
            this.mScrollSpeedThresholdTrackBar = new System.Windows.Forms.TrackBar();
            this.mScrollSpeedThresholdLabel = new System.Windows.Forms.Label();
            this.mRestoreDefaultsButton = new System.Windows.Forms.Button();
            this.mOkButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mSinglePointClickTimeTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mClickDistanceThresholdTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mScrollSpeedThresholdTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // mNotifyIcon
            // 
            this.mNotifyIcon.ContextMenuStrip = this.mContextMenuStrip;
            this.mNotifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("mNotifyIcon.Icon")));
            this.mNotifyIcon.Text = "Multi-Touch Mouse Emulator";
            this.mNotifyIcon.Visible = true;
            this.mNotifyIcon.DoubleClick += new System.EventHandler(this.mNotifyIcon_DoubleClick);
            // 
            // mContextMenuStrip
            // 
            this.mContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mMultiTouchMouseEmulationToolStripMenuItem,
            this.toolStripMenuItem2,
            this.mPauseToolStripMenuItem,
            this.mStopMouseEmulationToolStripMenuItem,
            this.toolStripMenuItem1,
            this.mAboutToolStripMenuItem,
            this.mExitToolStripMenuItem});
            this.mContextMenuStrip.Name = "mContextMenuStrip";
            this.mContextMenuStrip.Size = new System.Drawing.Size(241, 126);
            // 
            // mMultiTouchMouseEmulationToolStripMenuItem
            // 
            this.mMultiTouchMouseEmulationToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mMultiTouchMouseEmulationToolStripMenuItem.Name = "mMultiTouchMouseEmulationToolStripMenuItem";
            this.mMultiTouchMouseEmulationToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.mMultiTouchMouseEmulationToolStripMenuItem.Text = "Multi-Touch Mouse Emulation";
            this.mMultiTouchMouseEmulationToolStripMenuItem.Click += new System.EventHandler(this.mMultiTouchMouseEmulationToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(237, 6);
            // 
            // mPauseToolStripMenuItem
            // 
            this.mPauseToolStripMenuItem.Name = "mPauseToolStripMenuItem";
            this.mPauseToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.mPauseToolStripMenuItem.Text = "&Pause Mouse Emulation";
            this.mPauseToolStripMenuItem.Click += new System.EventHandler(this.mPauseToolStripMenuItem_Click);
            // 
            // mStopMouseEmulationToolStripMenuItem
            // 
            this.mStopMouseEmulationToolStripMenuItem.Name = "mStopMouseEmulationToolStripMenuItem";
            this.mStopMouseEmulationToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.mStopMouseEmulationToolStripMenuItem.Text = "&Stop Mouse Emulation";
            this.mStopMouseEmulationToolStripMenuItem.Click += new System.EventHandler(this.mStopMouseEmulationToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(237, 6);
            // 
            // mAboutToolStripMenuItem
            // 
            this.mAboutToolStripMenuItem.Name = "mAboutToolStripMenuItem";
            this.mAboutToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.mAboutToolStripMenuItem.Text = "&About...";
            this.mAboutToolStripMenuItem.Click += new System.EventHandler(this.mAboutToolStripMenuItem_Click);
            // 
            // mExitToolStripMenuItem
            // 
            this.mExitToolStripMenuItem.Name = "mExitToolStripMenuItem";
            this.mExitToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.mExitToolStripMenuItem.Text = "E&xit";
            this.mExitToolStripMenuItem.Click += new System.EventHandler(this.mExitToolStripMenuItem_Click);
            // 
            // mSinglePointClickTimeLabel
            // 
            this.mSinglePointClickTimeLabel.AutoSize = true;
            this.mSinglePointClickTimeLabel.Location = new System.Drawing.Point(12, 43);
            this.mSinglePointClickTimeLabel.Name = "mSinglePointClickTimeLabel";
            this.mSinglePointClickTimeLabel.Size = new System.Drawing.Size(230, 13);
            this.mSinglePointClickTimeLabel.TabIndex = 1;
            this.mSinglePointClickTimeLabel.Text = "Single-Point-Click &Time Threshold (milliseconds)";
            // 
            // mSinglePointClickTimeTrackBar
            // 
            this.mSinglePointClickTimeTrackBar.Location = new System.Drawing.Point(15, 59);
            this.mSinglePointClickTimeTrackBar.Maximum = 2000;
            this.mSinglePointClickTimeTrackBar.Minimum = 200;
            this.mSinglePointClickTimeTrackBar.Name = "mSinglePointClickTimeTrackBar";
            this.mSinglePointClickTimeTrackBar.Size = new System.Drawing.Size(227, 45);
            this.mSinglePointClickTimeTrackBar.SmallChange = 100;
            this.mSinglePointClickTimeTrackBar.TabIndex = 2;
            this.mSinglePointClickTimeTrackBar.TickFrequency = 100;
            this.mSinglePointClickTimeTrackBar.Value = 200;
            this.mSinglePointClickTimeTrackBar.ValueChanged += new System.EventHandler(this.mSinglePointClickTimeTrackBar_ValueChanged);
            // 
            // mSinglePointClickEnabledCheckBox
            // 
            this.mSinglePointClickEnabledCheckBox.AutoSize = true;
            this.mSinglePointClickEnabledCheckBox.Location = new System.Drawing.Point(15, 12);
            this.mSinglePointClickEnabledCheckBox.Name = "mSinglePointClickEnabledCheckBox";
            this.mSinglePointClickEnabledCheckBox.Size = new System.Drawing.Size(150, 17);
            this.mSinglePointClickEnabledCheckBox.TabIndex = 0;
            this.mSinglePointClickEnabledCheckBox.Text = "Single-Point-Click &Enabled";
            this.mSinglePointClickEnabledCheckBox.UseVisualStyleBackColor = true;
            this.mSinglePointClickEnabledCheckBox.CheckedChanged += new System.EventHandler(this.mSinglePointClickEnabledCheckBox_CheckedChanged);
            // 
            // mSinglePointClickTimeTextBox
            // 
            this.mSinglePointClickTimeTextBox.Location = new System.Drawing.Point(248, 71);
            this.mSinglePointClickTimeTextBox.Name = "mSinglePointClickTimeTextBox";
            this.mSinglePointClickTimeTextBox.ReadOnly = true;
            this.mSinglePointClickTimeTextBox.Size = new System.Drawing.Size(66, 20);
            this.mSinglePointClickTimeTextBox.TabIndex = 3;
            this.mSinglePointClickTimeTextBox.TabStop = false;
            // 
            // mClickDistanceThresholdTextBox
            // 
            this.mClickDistanceThresholdTextBox.Location = new System.Drawing.Point(248, 135);
            this.mClickDistanceThresholdTextBox.Name = "mClickDistanceThresholdTextBox";
            this.mClickDistanceThresholdTextBox.ReadOnly = true;
            this.mClickDistanceThresholdTextBox.Size = new System.Drawing.Size(66, 20);
            this.mClickDistanceThresholdTextBox.TabIndex = 6;
            this.mClickDistanceThresholdTextBox.TabStop = false;
            // 
            // mClickDistanceThresholdTrackBar
            // 
            this.mClickDistanceThresholdTrackBar.Location = new System.Drawing.Point(15, 123);
            this.mClickDistanceThresholdTrackBar.Maximum = 200;
            this.mClickDistanceThresholdTrackBar.Minimum = 25;
            this.mClickDistanceThresholdTrackBar.Name = "mClickDistanceThresholdTrackBar";
            this.mClickDistanceThresholdTrackBar.Size = new System.Drawing.Size(227, 45);
            this.mClickDistanceThresholdTrackBar.SmallChange = 10;
            this.mClickDistanceThresholdTrackBar.TabIndex = 5;
            this.mClickDistanceThresholdTrackBar.TickFrequency = 10;
            this.mClickDistanceThresholdTrackBar.Value = 25;
            this.mClickDistanceThresholdTrackBar.ValueChanged += new System.EventHandler(this.mClickDistanceThresholdTrackBar_ValueChanged);
            // 
            // mClickDistanceThresholdLabel
            // 
            this.mClickDistanceThresholdLabel.AutoSize = true;
            this.mClickDistanceThresholdLabel.Location = new System.Drawing.Point(12, 107);
            this.mClickDistanceThresholdLabel.Name = "mClickDistanceThresholdLabel";
            this.mClickDistanceThresholdLabel.Size = new System.Drawing.Size(125, 13);
            this.mClickDistanceThresholdLabel.TabIndex = 4;
            this.mClickDistanceThresholdLabel.Text = "Click &Distance Threshold";
            // 
            // mScrollSpeedThresholdTextBox
            // 
            this.mScrollSpeedThresholdTextBox.Location = new System.Drawing.Point(248, 197);
            this.mScrollSpeedThresholdTextBox.Name = "mScrollSpeedThresholdTextBox";
            this.mScrollSpeedThresholdTextBox.ReadOnly = true;
            this.mScrollSpeedThresholdTextBox.Size = new System.Drawing.Size(66, 20);
            this.mScrollSpeedThresholdTextBox.TabIndex = 9;
            this.mScrollSpeedThresholdTextBox.TabStop = false;
            // 
            // mScrollSpeedThresholdTrackBar
            // 
            this.mScrollSpeedThresholdTrackBar.Location = new System.Drawing.Point(15, 185);
            this.mScrollSpeedThresholdTrackBar.Maximum = 100;
            this.mScrollSpeedThresholdTrackBar.Minimum = 10;
            this.mScrollSpeedThresholdTrackBar.Name = "mScrollSpeedThresholdTrackBar";
            this.mScrollSpeedThresholdTrackBar.Size = new System.Drawing.Size(227, 45);
            this.mScrollSpeedThresholdTrackBar.SmallChange = 10;
            this.mScrollSpeedThresholdTrackBar.TabIndex = 8;
            this.mScrollSpeedThresholdTrackBar.TickFrequency = 10;
            this.mScrollSpeedThresholdTrackBar.Value = 10;
            this.mScrollSpeedThresholdTrackBar.ValueChanged += new System.EventHandler(this.mScrollSpeedThresholdTrackBar_ValueChanged);
            // 
            // mScrollSpeedThresholdLabel
            // 
            this.mScrollSpeedThresholdLabel.AutoSize = true;
            this.mScrollSpeedThresholdLabel.Location = new System.Drawing.Point(12, 169);
            this.mScrollSpeedThresholdLabel.Name = "mScrollSpeedThresholdLabel";
            this.mScrollSpeedThresholdLabel.Size = new System.Drawing.Size(117, 13);
            this.mScrollSpeedThresholdLabel.TabIndex = 7;
            this.mScrollSpeedThresholdLabel.Text = "&Scroll Speed Threshold";
            // 
            // mRestoreDefaultsButton
            // 
            this.mRestoreDefaultsButton.Location = new System.Drawing.Point(15, 246);
            this.mRestoreDefaultsButton.Name = "mRestoreDefaultsButton";
            this.mRestoreDefaultsButton.Size = new System.Drawing.Size(94, 23);
            this.mRestoreDefaultsButton.TabIndex = 10;
            this.mRestoreDefaultsButton.Text = "&Restore Defaults";
            this.mRestoreDefaultsButton.UseVisualStyleBackColor = true;
            this.mRestoreDefaultsButton.Click += new System.EventHandler(this.mRestoreDefaultsButton_Click);
            // 
            // mOkButton
            // 
            this.mOkButton.Location = new System.Drawing.Point(158, 246);
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.Size = new System.Drawing.Size(75, 23);
            this.mOkButton.TabIndex = 11;
            this.mOkButton.Text = "&Ok";
            this.mOkButton.UseVisualStyleBackColor = true;
            this.mOkButton.Click += new System.EventHandler(this.mOkButton_Click);
            // 
            // mCancelButton
            // 
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Location = new System.Drawing.Point(239, 246);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 12;
            this.mCancelButton.Text = "&Cancel";
            this.mCancelButton.UseVisualStyleBackColor = true;
            this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
            // 
            // MainForm
            // 
            this.AcceptButton = this.mOkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(327, 281);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOkButton);
            this.Controls.Add(this.mRestoreDefaultsButton);
            this.Controls.Add(this.mScrollSpeedThresholdTextBox);
            this.Controls.Add(this.mScrollSpeedThresholdTrackBar);
            this.Controls.Add(this.mScrollSpeedThresholdLabel);
            this.Controls.Add(this.mClickDistanceThresholdTextBox);
            this.Controls.Add(this.mClickDistanceThresholdTrackBar);
            this.Controls.Add(this.mClickDistanceThresholdLabel);
            this.Controls.Add(this.mSinglePointClickTimeTextBox);
            this.Controls.Add(this.mSinglePointClickEnabledCheckBox);
            this.Controls.Add(this.mSinglePointClickTimeTrackBar);
            this.Controls.Add(this.mSinglePointClickTimeLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Multi-Touch Mouse Emulator";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.mContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mSinglePointClickTimeTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mClickDistanceThresholdTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mScrollSpeedThresholdTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.NotifyIcon mNotifyIcon;
        private System.Windows.Forms.ContextMenuStrip mContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem mPauseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mStopMouseEmulationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mAboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mMultiTouchMouseEmulationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mExitToolStripMenuItem;
        private System.Windows.Forms.Label mSinglePointClickTimeLabel;
        private System.Windows.Forms.TrackBar mSinglePointClickTimeTrackBar;
        private System.Windows.Forms.CheckBox mSinglePointClickEnabledCheckBox;
        private System.Windows.Forms.TextBox mSinglePointClickTimeTextBox;
        private System.Windows.Forms.TextBox mClickDistanceThresholdTextBox;
        private System.Windows.Forms.TrackBar mClickDistanceThresholdTrackBar;
        private System.Windows.Forms.Label mClickDistanceThresholdLabel;
        private System.Windows.Forms.TextBox mScrollSpeedThresholdTextBox;
        private System.Windows.Forms.TrackBar mScrollSpeedThresholdTrackBar;
        private System.Windows.Forms.Label mScrollSpeedThresholdLabel;
        private System.Windows.Forms.Button mRestoreDefaultsButton;
        private System.Windows.Forms.Button mOkButton;
        private System.Windows.Forms.Button mCancelButton;
    }
}
