/*
 * Delegate signatures that pair a form control with its new text, progress value or image, plus
 * one that takes no arguments; nothing here invokes them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Bespoke.Common
{
    public delegate void VoidHandler();
    public delegate void UpdateLabelHandler(Label label, string text);
    public delegate void UpdateTextBoxHandler(TextBox textBox, string text);
    public delegate void UpdateButtonTextHandler(Button button, string text);
    public delegate void UpdateProgressValueHandler(ProgressBar progressBar, int value);
    public delegate void UpdatePictureBoxImageHandler(PictureBox pictureBox, Image image);
}
