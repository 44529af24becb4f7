using System;
using System.Windows.Forms;

namespace SawapanStatRhino
{
    /// <summary>
    /// A small window with a progress bar. A system's LaunhProgressWindow opens it, its optimisation
    /// advances it after each iteration and closes it when done.
    /// </summary>
    public class ProgressWindow : Form
    {
        readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Fill };

        public ProgressWindow(string title)
        {
            Text = title;
            Width = 320;
            Height = 70;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Controls.Add(bar);
            Show();
        }

        /// <summary>
        /// Shows that done of total steps are finished.
        /// </summary>
        public void Advance(int done, int total)
        {
            bar.Maximum = Math.Max(total, 1);
            bar.Value = Math.Max(0, Math.Min(done, bar.Maximum));
            Application.DoEvents();
        }
    }
}
