/*
 * A small window with one progress bar that tGraph shows during its long loops.
 */
using System.Windows.Forms;

namespace Dijkstra
{
    // ----------------------------------------------------------------------
    public class ProgresserForm : Form
    {
        /// <summary>
        /// The bar is docked to fill the 320 by 30 pixel client area, so it is the window's only
        /// visible content.
        /// </summary>
        ProgressBar pProgressBar = new ProgressBar();

        // ----------------------------------------------------------------------
        public ProgresserForm()
        {
            Text = "Working...";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(320, 30);
            ShowInTaskbar = false;

            pProgressBar.Dock = DockStyle.Fill;
            Controls.Add(pProgressBar);
        }

        // ----------------------------------------------------------------------
        public void SetMaxPosition(int MaxPosition)
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum. Set
            // the maximum before any SetPosition call, then pass positions from 0 up to
            // MaxPosition.
            pProgressBar.Maximum = MaxPosition;
        }

        // ----------------------------------------------------------------------
        public void SetPosition(int Position)
        {
            pProgressBar.Value = Position;
            // Refresh repaints the bar at once, so it moves even while a long loop on the same
            // thread keeps the message loop from painting.
            pProgressBar.Refresh();
        }
    }

    // ----------------------------------------------------------------------
}
