/*
 * The collision screen: a driver and two pedestrians whose paths cross the driver's. Each 100 ms
 * tick everyone moves and the driver's collision sector says, for each pedestrian, whether a
 * collision is predicted and in how many ticks; a collision stops the screen with a message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dijkstra
{
    // ----------------------------------------------------------------------
    public class CollisionForm : Form
    {
        /// <summary>
        /// Holds the Graphics of the paint in progress; PictureBox1_Paint sets it before the driver
        /// and pedestrians draw and sets it back to null afterwards, so it is null outside a paint.
        /// </summary>
        public Graphics pGraph1 = null;
        public string strCollisionMessage = "";

        internal tDriver pDriver;
        internal List<tPedestrian> pPedestrians = new List<tPedestrian>();

        PictureBox pictureBox1 = new PictureBox();
        Timer pTimer = new Timer();

        /// <summary>
        /// Scale used by GeodeticToScreen to turn metres into pixels.
        /// </summary>
        const double PixelsAMetre = 2.5;

        // ----------------------------------------------------------------------
        public CollisionForm()
        {
            MenuStrip pMenuStrip = new MenuStrip();

            Text = "Collision (arrows: steer and speed, R: restart)";
            ClientSize = new Size(800, 600);

            pictureBox1.Dock = DockStyle.Fill;
            pictureBox1.BackColor = Color.White;
            pictureBox1.Paint += PictureBox1_Paint;

            pMenuStrip.Items.Add(new ToolStripMenuItem("Restart", null, (s, e) => Restart()));
            Controls.Add(pictureBox1);
            Controls.Add(pMenuStrip);
            MainMenuStrip = pMenuStrip;

            pTimer.Interval = 100;
            pTimer.Tick += (s, e) => Tick();
            FormClosed += (s, e) => pTimer.Stop();

            Restart();
        }

        // ----------------------------------------------------------------------
        public void Restart()
        {
            tPedestrian pPedestrian;

            // A new driver object is built on each restart, so steering and speed changes from the
            // previous run are dropped.
            pDriver = new tDriver(this);
            pDriver.SetInitialPositionAndOrientation(0, -100, 0, 1);

            // Clearing first keeps repeated restarts from piling up extra pedestrians.
            pPedestrians.Clear();

            pPedestrian = new tPedestrian(this);
            pPedestrian.strName = "Anna";
            pPedestrian.SetColor(Color.Green);
            pPedestrian.Velocity = 1;
            pPedestrian.SetInitialPositionAndOrientation(-50, 0, 1, 0);
            pPedestrians.Add(pPedestrian);

            pPedestrian = new tPedestrian(this);
            pPedestrian.strName = "Ben";
            pPedestrian.SetColor(Color.Orange);
            pPedestrian.Velocity = 1;
            pPedestrian.SetInitialPositionAndOrientation(60, 30, -1, 0);
            pPedestrians.Add(pPedestrian);

            // The timer is started again here because a collision in Tick stops it.
            strCollisionMessage = "";
            pTimer.Start();
            pictureBox1.Invalidate();
        }

        // ----------------------------------------------------------------------
        public void Tick()
        {
            bool bPrediction, bHappened;
            double TimeOfCollision;

            // Everyone moves before any check, so each prediction below uses this tick's new
            // positions.
            pDriver.MakeMove();
            foreach (tPedestrian pPedestrian in pPedestrians)
                pPedestrian.MakeMove();

            foreach (tPedestrian pPedestrian in pPedestrians)
            {
                // The status is true only when bGetCollisionSector returns true and its
                // bPrediction output is also true; a fresh tSectorAngle is passed for every
                // pedestrian.
                pPedestrian.bCollisionPredictStatus = pDriver.bGetCollisionSector(pPedestrian, out bPrediction, new tSectorAngle(), out TimeOfCollision, out bHappened) && bPrediction;
                // The time is stored even when no collision is predicted.
                pPedestrian.TimeOfCollision = TimeOfCollision;

                // On the first pedestrian whose collision has happened, the timer stops and the
                // method returns, so pedestrians later in the list keep the status from the
                // previous tick.
                if (bHappened)
                {
                    pTimer.Stop();
                    strCollisionMessage = "Collision with " + pPedestrian.strName;
                    pictureBox1.Invalidate();
                    // The message box is shown only while the form is visible; it is modal, so it
                    // waits for the user.
                    if (Visible)
                        MessageBox.Show(this, strCollisionMessage);
                    return;
                }
            }

            pictureBox1.Invalidate();
        }

        // ----------------------------------------------------------------------
        public void GeodeticToScreen(double X, double Y, out int scX, out int scY)
        {
            // Screen x grows right from the picture's centre; for an 800-pixel-wide picture, X =
            // -50 gives 400 - 125 = 275.
            scX = (int)(0.5 * pictureBox1.Width + X * PixelsAMetre);
            // Y is subtracted because screen y grows downward; for a 600-pixel-high picture, Y =
            // 30 gives 300 - 75 = 225.
            scY = (int)(0.5 * pictureBox1.Height - Y * PixelsAMetre);
        }

        // ----------------------------------------------------------------------
        void PictureBox1_Paint(object sender, PaintEventArgs e)
        {
            pGraph1 = e.Graphics;

            pDriver.DrawCarBody();
            pDriver.DrawVectorOfVelocity();
            foreach (tPedestrian pPedestrian in pPedestrians)
                pPedestrian.Draw();

            pGraph1 = null;
        }

        // ----------------------------------------------------------------------
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handled keys return true, which stops further processing, and trigger a repaint; any
            // other key goes to the base class. R restarts even after a collision.
            switch (keyData)
            {
                case Keys.Left:  pDriver.TurnLeft();   break;
                case Keys.Right: pDriver.TurnRight();  break;
                case Keys.Up:    pDriver.Accelerate(); break;
                case Keys.Down:  pDriver.Brake();      break;
                case Keys.R:     Restart();            break;
                default: return base.ProcessCmdKey(ref msg, keyData);
            }
            pictureBox1.Invalidate();
            return true;
        }
    }

    // ----------------------------------------------------------------------
}
