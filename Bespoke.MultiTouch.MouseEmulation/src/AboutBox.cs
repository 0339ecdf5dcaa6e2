/*
 * The About window opened from the tray menu: the program's name, what it does and an OK button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bespoke.MultiTouch.MouseEmulation
{
    /// <summary>
    /// Shows what the program is; closed with OK.
    /// </summary>
    public class AboutBox : Form
    {
        #region Private Fields

        /// <summary>
        /// The title label's font is a bold copy of the form's own font, made in
        /// InitializeComponent.
        /// </summary>
        private Label mTitleLabel;
        private Label mDescriptionLabel;
        private Button mOkButton;

        #endregion

        /// <summary>
        /// Initializes a new <see cref="AboutBox"/> instance.
        /// </summary>
        public AboutBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// OK is both AcceptButton and CancelButton and carries DialogResult OK, so Enter, Escape
        /// or a click all end a ShowDialog call with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.mTitleLabel = new Label();
            this.mDescriptionLabel = new Label();
            this.mOkButton = new Button();
            this.SuspendLayout();
            // 
            // mTitleLabel
            // 
            this.mTitleLabel.AutoSize = true;
            this.mTitleLabel.Font = new Font(this.Font, FontStyle.Bold);
            this.mTitleLabel.Location = new Point(12, 12);
            this.mTitleLabel.Name = "mTitleLabel";
            this.mTitleLabel.Text = "Multi-Touch Mouse Emulator";
            // 
            // mDescriptionLabel
            // 
            this.mDescriptionLabel.Location = new Point(12, 40);
            this.mDescriptionLabel.Name = "mDescriptionLabel";
            this.mDescriptionLabel.Size = new Size(276, 44);
            this.mDescriptionLabel.Text = "Turns touches on a multi-touch surface into mouse moves, clicks, drags, wheel scrolling and window switching.";
            // 
            // mOkButton
            // 
            this.mOkButton.DialogResult = DialogResult.OK;
            this.mOkButton.Location = new Point(213, 92);
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.Size = new Size(75, 23);
            this.mOkButton.Text = "&OK";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.mOkButton;
            this.CancelButton = this.mOkButton;
            this.ClientSize = new Size(300, 127);
            this.Controls.Add(this.mTitleLabel);
            this.Controls.Add(this.mDescriptionLabel);
            this.Controls.Add(this.mOkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About Multi-Touch Mouse Emulator";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
